/*
 * Converts probe callbacks from the host into packets on the wrapper's connector incoming queue:
 * button hits, measurements, tip and profile changes, and the start and stop of point scanning and
 * point probing. Start and stop share one packet type per activity and differ only in the signal
 * value, so consumers tell them apart by that field. The wrapper must always be set. The connector
 * is null-checked only for tip and profile changes, and every other handler throws if it is
 * missing.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Interface
{
    public class HostProbeEventHandlers : ProbeHostEventHandlers
    {

        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostProbeEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        public override void OnButtonEvent(ProgrammableButton ButtonIDandHitType)
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakProbeButton() { button = ButtonIDandHitType });
        }

        public override void OnMeasurement(Measurement data)
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakProbeMeasurement() { data = data });
        }

        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable,TargetAttributes targAtt)
        {
            // Only targType is taken from targAtt, and targAtt is read without a check, so a null
            // attribute throws before anything is queued.
            MafWrapper.Connector?.AddToIncomingQueue(new InstPakProbeTipChange() { radius = radiusMM, name = name, userSelectable= isTargetSelectable, tgtType = targAtt.targType});
        }

        public override void OnMeasureProfileChange(string name)
        {
            MafWrapper.Connector?.AddToIncomingQueue(new InstPakMeasureProfileChange() { name = name });
        }

        public override void OnPointScanStarted()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakPointScanSignal() { signal = InstPakPointScanSignal.Signal.ScanStarted });
        }

        public override void OnPointScanStopped()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakPointScanSignal() { signal = InstPakPointScanSignal.Signal.ScanStopped });
        }

        public override void OnPointProbingStarted()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakPointProbingSignal() { signal = InstPakPointProbingSignal.Signal.ProbingStarted });
        }

        public override void OnPointProbingStopped()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakPointProbingSignal() { signal = InstPakPointProbingSignal.Signal.ProbingStopped });
        }


    }
}
