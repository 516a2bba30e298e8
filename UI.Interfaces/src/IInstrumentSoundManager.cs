/*
 * Callback surface for sound feedback on instrument activity: probe and scan measurements, scanner
 * signal changes, button presses, target navigation, deleted or refused measurements, tip and
 * target changes, and connection changes. Three further calls pause, resume and empty a sound
 * buffer.
 */
using GARSALIA.Backplane;

namespace UI.Interfaces
{
    public interface IInstrumentSoundManager
    {
        void OnProbeMeasurement();
        void OnScanMeasurement(double percentMaxPoints, double idealRangeFactor);
        void OnScannerStatusChanged(InstPakScanSignal.Signal signal);
        void OnInstrumentButtonPress(string functionName);

        void OnWentToNextTarget();
        void OnWentToPreviousTarget();
        void OnLastMeasurementDeleted();
        void OnCannotDeleteLastMeasurement();
        void OnCannotTakeMeasurement();
        void OnInstrumentTipChange();
        void OnMeasurementTargetChanged();
        void OnInstrumentConnected();
        void OnInstrumentDisconnected();
        void OnInstrumentRemovedLastProjectionPlane();

        void PauseSoundBuffer();
        void ResumeSoundBuffer();
	    void EmptySoundBuffer();
    }
}
