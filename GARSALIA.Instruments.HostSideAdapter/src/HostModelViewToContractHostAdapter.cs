/*
 * Wraps a host-side ModelHostEventHandlers view as a contract object so that the add-in side can
 * call back into the host. Each OnInstrumentModelUpdate call passes its transform list unchanged
 * to the wrapped view.
 */
using System;
using System.Collections.Generic;
using System.AddIn.Pipeline;
using System.Runtime.Remoting;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.HostSideAdapter
{
    public class HostModelViewToContractHostAdapter : ContractBase, IModelEventHandler
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HostAdapters-ModelHostEventHandlers");
        private readonly ModelHostEventHandlers _view;

        public HostModelViewToContractHostAdapter(ModelHostEventHandlers view)
        {
            _view = view;
        }

        public void OnInstrumentModelUpdate(List<NTransform> transforms)
        {
            try
            {
                _view.OnInstrumentModelUpdate(transforms);
            }
            catch (RemotingException ex)
            {
                // A RemotingException from the view is logged at debug level and swallowed, so the
                // add-in's call returns normally; any other exception propagates to the caller.
                logger.Debug("HostModelViewToContractHostAdapter Remoting Exception thrown in OnInstrumentModelUpdate", ex);
            }
        }
    }
}
