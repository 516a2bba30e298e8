/*
 * Tracks CAD, instrument, cloud and mesh content through paired increment and decrement calls and
 * raises property changes. CAD and mesh expose unsigned counts, while instruments and clouds are
 * exposed only as existence flags.
 */
using System.ComponentModel;

namespace UI.Interfaces.Data {
    public interface IFacadeContentInfo : INotifyPropertyChanged {
        uint CadToyCount { get; }
        bool CadExistsInFacade { get; }

        void IncrementCadCount();
        void DecrementCadCount();

        bool InstrumentsExistInFacade { get; }
        void IncrementInstrumentCount();
        void DecrementInstrumentCount();
        bool CloudsExistInFacade { get; }
        void IncrementCloudCount();
        void DecrementCloudCount();
        uint MeshToyCount { get; }
        void IncrementMeshCount();
        void DecrementMeshCount();
    }
}
