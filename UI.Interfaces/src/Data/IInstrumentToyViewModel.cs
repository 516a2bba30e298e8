/*
 * An instrument view model tying the instrument toy to its live instrument, graphics, add-in info,
 * sound manager and measurement controller, and handling HUD toasts. Connection and disconnection
 * each have an in-progress flag alongside Connected, so callers can tell a pending change from a
 * settled state.
 */
using GARSALIA.Instruments;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings.Instruments;

namespace UI.Interfaces.Data {
    public interface IInstrumentToyViewModel : IInstrumentToyViewModelBase {
        IInstrumentGraphics Graphics { get; }
        IInstrumentAddInInfo AddInHelper { get; }
        ILiveInstrument LiveInstrument { get; }

        ConnectionAttributes ConnectionAttributes { get; set; }
        string InstrumentModelId { get; }
        bool ConnectionInProgress { get; }
        bool DisconnectInProgress { get; }
        IMeasurementController MeasurementController { get; set; }
        IInstrumentSoundManager SoundManager { get; }
        void Disconnect();
        bool Connected { get; }
        void OnInstrumentConnected();
        bool JumpInstrument(IInstrumentToyViewModel newInstVM);
        void ShowToast(IToast load);
        void RemoveToast(hudStatusType status);
        void UpdateInstrumentGraphicsModel(string modelID, string modelFileName);
    }
}
