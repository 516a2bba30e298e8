/*
 * Adapts the host's probe event contract into the add-in view's ProbeHostEventHandlers, so probe
 * events raised inside the add-in are forwarded across the isolation boundary to the host. Most
 * callbacks pass straight through. Two flags add state to the point-scan and point-probing pairs:
 * a stop reaches the host only after a matching start, and a repeated probing start is collapsed
 * into one.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.Contract;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    public class HostProbeEventHandlersContractToViewAddInAdapter : AddInView.ProbeHostEventHandlers
    {
        readonly IProbeEventHandler _contract;  // the contract will be going through a proxy

        /// <summary>
        /// Holds a lifetime token on the host contract for as long as this adapter lives, so the
        /// remote handler is not released while the add-in can still raise events through it.
        /// </summary>
        private ContractHandle _handle;
        bool ptScanStartedSent;
        bool ptProbingStartedSent;

        public HostProbeEventHandlersContractToViewAddInAdapter(IProbeEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnButtonEvent(ProgrammableButton button)
        {
            _contract.OnButtonEvent(button);
        }

        public override void OnMeasurement(Measurement data)
        {
            _contract.OnMeasurement(data);
        }

        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
        {
            _contract.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
        }

        public override void OnMeasureProfleChange(string name)
        {
            _contract.OnMeasureProfileChange(name);
        }

        public override void OnPointScanStarted()
        {
            // The flag is set and the start is forwarded on every call, even if a start is already
            // pending; only the stop side is filtered.
            ptScanStartedSent = true;
            _contract.OnPointScanStarted();
        }

        public override void OnPointScanStopped()
        {
            // A stop with no earlier start is dropped. After one stop the flag clears, so a second
            // stop in a row is dropped too.
            if (ptScanStartedSent == true)
            {
                _contract.OnPointScanStopped();
                ptScanStartedSent = false;
            }
        }

        public override void OnPointProbingStarted()
        {
            // Duplicate starts are suppressed: two calls in a row reach the host once, and the
            // next one passes only after OnPointProbingStopped clears the flag.
            if (!ptProbingStartedSent)
            {
                ptProbingStartedSent = true;
                _contract.OnPointProbingStarted();
            }
        }

        public override void OnPointProbingStopped()
        {
            if (ptProbingStartedSent)
            {
                _contract.OnPointProbingStopped();
                ptProbingStartedSent = false;
            }
        }
    }
}
