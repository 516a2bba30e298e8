using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    /// <summary>
    /// Editable text value bound to a view; raises PropertyChanged.
    /// </summary>
    public interface ITextValue : IRefreshable, INotifyPropertyChanged {

        bool HasFocus { get; set; }
        string InvalidValueText { get; }
        /// <summary>
        /// Every class already has ToString from object, so this member asks nothing extra of
        /// implementations.
        /// </summary>
        string ToString();

        //Text Value
        string BindableText { get; set; }

        /// <summary>
        /// Value to present for reference when editing. Must be in bindable text, but uses the user UnitsProfile UnitSettings
        /// </summary>
        string BuildingValue { get; }
        
        string Label { get; }
        /// <summary>
        /// With no argument, CallerMemberName fills in the calling member's name.
        /// </summary>
        void RaisePropertyChanged([CallerMemberName] string propName = null);
        bool InEdit { get; set; }
        /// <summary>
        /// Settable; shown with InvalidValueText when the typed value is rejected.
        /// </summary>
        bool DisplayValueIsInvalid { get; set; }
        string WatermarkText { get; }

        Func<ICommandBase> OnUserChanged { get; set; }
    }
}
