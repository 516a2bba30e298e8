/*
 * Adapts an add-in's IRemoteGui contract to the RemoteGuiHostView the host uses, with the same
 * liveness handling as the model adapter. Each call goes through ContractAccess, which re-reads
 * Alive. On failure it marks the adapter dead, pushes a notice through the registered callback and
 * yields null, so the call returns false.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Threading;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.HostSideAdapter
{
    [HostAdapter]
    public class RemoteGuiContractToViewHostAdapter : RemoteGuiHostView
    {
        private Action<HostViewNoticeToApp> _actionForNoticeToApp;
        /// <summary>
        /// Starts false, so Alive reports false until the first ContractAccess read sets it from
        /// the contract.
        /// </summary>
        private bool _alive;
        private readonly IRemoteGui _contract;
        private ContractHandle _contractHandle;

        public override bool Alive => _alive;

        public RemoteGuiContractToViewHostAdapter(IRemoteGui contract)
        {
            _contract = contract;
            _contractHandle = new ContractHandle(contract);
        }

        private IRemoteGui ContractAccess
        {
            get
            {
                try
                {
                    _alive = _contract.Alive;
                    return !Alive ? OnLostContract("Contract still accessible, but claims to be non-functional") : _contract;
                }
                catch (Exception ex)
                {
                    return OnLostContract(ex.StackTrace);
                }
            }
        }

        private IRemoteGui OnLostContract(string txt)
        {
            _alive = false;
            _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Connectivity Lost With Add-In IRemoteGui Interface, discovered during attempted use" + Environment.NewLine + txt, false));
            return null;
        }

        public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush)
        {
            _actionForNoticeToApp = msgPush;
        }

        public override bool ActivateMainGui()
        {
            try
            {
                // Each activation blocks the calling thread for 100 ms before the liveness check
                // and the remote call.
                Thread.Sleep(100);

                return ContractAccess?.ActivateMainGui() ?? false;
            }
            catch (Exception ex)
            {
                // The notice carries the exception's stack trace rather than its message.
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IRemoteGui.ActivateMainGui: " + ex.StackTrace, false));
                return false;
            }
        }
    }
}
