/*
 * Forwards scanner events raised by the add-in unchanged to the host's scanner contract: power
 * switch, scan start and stop, measurements and updates. It does no filtering and no exception
 * handling, so a failure in the host call reaches the add-in caller.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    public class HostScannerEventHandlersContractToViewAddInAdapter : AddInView.ScannerHostEventHandlers
    {
        readonly IScannerEventHandler _contract;  // the contract object via proxy

        /// <summary>
        /// Keeps a lifetime token on the host contract so the proxy stays usable while this adapter
        /// exists.
        /// </summary>
        private ContractHandle _handle;

        public HostScannerEventHandlersContractToViewAddInAdapter(IScannerEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnScannerSwitchedOn() { _contract.OnScannerSwitchedOn(); }
        public override void OnScannerSwitchedOff() { _contract.OnScannerSwitchedOff(); }
        public override void OnScanStarted() { _contract.OnScanStarted(); }
        public override void OnScanStopped() { _contract.OnScanStopped(); }
        public override void OnMeasurement(Measurement data) { _contract.OnMeasurement(data); }
        public override void OnUpdate(Measurement data) { _contract.OnUpdate(data); }
    }
}
