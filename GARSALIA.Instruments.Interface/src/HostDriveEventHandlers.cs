/*
 * Forwards drive callbacks from the instrument (power lock toggles, drive-to-point completion and
 * target search completion) to the connector's outgoing queue. Each packet carries only the
 * boolean that was reported. The wrapper and its connector are used without null checks, so both
 * must exist before any callback arrives, or the handler throws.
 */
using GARSALIA.Backplane;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Interface
{
    public class HostDriveEventHandlers : DriveHostEventHandlers
    {
        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostDriveEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        public override void OnPowerLockToggledByInstrument(bool powerLockEnabled)
        {
            MafWrapper.Connector.AddToOutgoingQueue(
                new InstPakPowerLockToggled() { PowerLockEnabled = powerLockEnabled});
        }

        public override void OnDriveToPointCompleted(bool success)
        {
            MafWrapper.Connector.AddToOutgoingQueue(new InstPakDriveCompleted() { DriveSuccessful = success });
        }

        public override void OnTargetSearchCompleted(bool success)
        {
            MafWrapper.Connector.AddToOutgoingQueue(new InstPakSearchCompleted() { SearchSuccessful = success });
        }
    }
}
