/*
 * A notifying holder of runtime state with a settable quick comparison mode flag.
 */
using System.ComponentModel;

namespace UI.Interfaces.Data {
    public interface IFacadeRunTimeState : INotifyPropertyChanged {
        bool QuickComparisonMode { get; set; }
    }
}
