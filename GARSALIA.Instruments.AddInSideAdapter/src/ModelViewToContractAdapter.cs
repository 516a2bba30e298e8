/*
 * Exposes an add-in's model view to the host through the IModel contract. Each member forwards to
 * ModelAddInView and returns its result; a failure is logged at debug level, then rethrown as a
 * base Exception carrying only message and stack text. RegisterModelEventHandler wraps the host's
 * IModelEventHandler contract, so the view can send lists of NTransform updates back to the host.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    [AddInAdapter]
    public class ModelViewToContractAdapter : ContractBase, IModel
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ModelViewToContractAdapter");
        /// <summary>
        /// Set once by the constructor and used by every member without a null check.
        /// </summary>
        private readonly ModelAddInView _view;

        public bool Alive => _view.Alive;

        public ModelViewToContractAdapter(ModelAddInView view)
        {
            _view = view;
        }

        public string GetModelFileName()
        {
            try
            {
                return _view.GetModelFileName();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in ModelView.GetModelFileName", ex);
                throw SerializableException(ex);
            }
        }

        public void RegisterModelEventHandler(IModelEventHandler handlerHostObj)
        {
            try
            {
                // The host contract is wrapped in a view-typed adapter before the view sees it,
                // one wrapper per call.
                _view.RegisterModelEventHandler(new HostModelEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in ModelView.RegisterModelEventHandler", ex);
                throw SerializableException(ex);
            }
        }

        public bool AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId)
        {
            try
            {
                // Model, directory and id pass to the view as given. Building the kinematics, and
                // what the returned flag means, are left to the view.
                return _view.AcceptModelAndBuildKinematics(model, modelingDirectory, modelId);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in ModelView.AcceptModelAndBuildKinematics", ex);
                throw SerializableException(ex);
            }
        }

        public bool EstablishInitialAddInTransforms(string modelingDirectory, string modelID)
        {
            try
            {
                return _view.EstablishInitialAddInTransforms(modelingDirectory, modelID);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in ModelView.EstablishInitialAddInTransforms", ex);
                throw SerializableException(ex);
            }
        }

        private Exception SerializableException(Exception e)
        {
            // Keeps the message and one stack trace, the inner exception's when present, and drops
            // the exception's type, so only a base Exception crosses the boundary.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }

    public class HostModelEventHandlersContractToViewAddInAdapter : ModelHostEventHandlers
    {
        private readonly IModelEventHandler _contract;
        /// <summary>
        /// The ContractHandle holds a lifetime token on the host contract for as long as this
        /// wrapper lives. It is never read.
        /// </summary>
        private ContractHandle _handle;
        public HostModelEventHandlersContractToViewAddInAdapter(IModelEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnInstrumentModelUpdate(List<NTransform> transforms)
        {
            // The list goes to the contract as received, with no filtering or inspection here.
            _contract.OnInstrumentModelUpdate(transforms);
        }
    }
}
