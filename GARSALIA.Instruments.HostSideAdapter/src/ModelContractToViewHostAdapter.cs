/*
 * Adapts an add-in's IModel contract to the ModelHostView the host uses. Every operation first
 * reads ContractAccess, which re-checks the contract's Alive flag. If the add-in reports itself
 * dead or the check throws, the adapter marks itself dead, pushes a notice through the callback
 * given to InitializeAddInToHostCommunication, and yields null. The operation then returns its
 * default ("" or false) instead of calling through. Exceptions thrown by the call itself are also
 * caught and reported as notices. Notices raised before the callback is set are dropped.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.HostSideAdapter
{
    [HostAdapter]
    public class ModelContractToViewHostAdapter : ModelHostView
    {
        private Action<HostViewNoticeToApp> _actionForNoticeToApp;
        /// <summary>
        /// Starts true, so Alive reports the adapter as live until the first contract access proves
        /// otherwise.
        /// </summary>
        private bool _alive = true;
        private readonly IModel _contract;
        /// <summary>
        /// The ContractHandle takes a lifetime token on the contract, which keeps the add-in's
        /// contract alive while this adapter holds the handle.
        /// </summary>
        private ContractHandle _contractHandle;

        public override bool Alive => _alive;

        public ModelContractToViewHostAdapter(IModel contract)
        {
            _contract = contract;
            _contractHandle = new ContractHandle(contract);
        }

        private IModel ContractAccess
        {
            get
            {
                try
                {
                    // Refreshed on every access, so Alive reflects only the state seen at the most
                    // recent call.
                    _alive = _contract.Alive;
                    return !Alive ? OnLostContract("Contract still accessible, but claims to be non-functional") : _contract;
                }
                catch (Exception ex)
                {
                    return OnLostContract(ex.StackTrace);
                }
            }
        }

        private IModel OnLostContract(string txt)
        {
            // The adapter is marked dead even when no callback is registered and no notice can be
            // sent.
            _alive = false;
            
            _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Connectivity Lost With Add-In IModel Interface, discovered during attempted use" + Environment.NewLine + txt, false));
            
            return null;
        }

        public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush)
        {
            _actionForNoticeToApp = msgPush;
        }

        public override string GetModelFileName()
        {
            try
            {
                // Example: if the contract reports Alive as false, ContractAccess returns null and
                // this method returns the empty string without calling the add-in.
                return ContractAccess?.GetModelFileName() ?? "";
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IModel.GetModelFileName: " + ex.StackTrace, false));
                return "";
            }
        }

        public override void RegisterModelEventHandler(ModelHostEventHandlers handler)
        {
            try
            {
                // A new wrapping adapter is created on every call, even when the contract turns
                // out to be lost and the wrapper is never registered.
                HostModelViewToContractHostAdapter adapter = new HostModelViewToContractHostAdapter(handler);

                ContractAccess?.RegisterModelEventHandler(adapter);
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not register ModelHostEventHandlers: " + ex.StackTrace, false));
            }
        }

        public override bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId)
        {
            try
            {
                return ContractAccess?.AcceptModelAndBuildKinematics(model, modelingDirectory, modelId) ?? false;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IModel.AcceptModelAndBuildKinematics: " + ex.StackTrace, false));
                return false;
            }
        }

        public override bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID)
        {
            try
            {
                return ContractAccess?.EstablishInitialAddInTransforms(modelingDirectory, modelID) ?? false;
            }
            catch (Exception ex)
            {
                _actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IModel.EstablishInitialAddInTransforms: " + ex.StackTrace, false));
                return false;
            }
        }
    }
}
