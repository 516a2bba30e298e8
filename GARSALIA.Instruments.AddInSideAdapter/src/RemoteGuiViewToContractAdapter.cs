/*
 * Exposes an add-in's remote GUI view to the host through IRemoteGui. ActivateMainGui runs on a
 * supplied WPF Dispatcher's thread while the calling thread waits for the result. Failures caught
 * here are logged at debug level and rethrown as base Exceptions built by SerializableException.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Threading;
using System.Windows.Threading;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    [AddInAdapter]
    public class RemoteGuiViewToContractAdapter : ContractBase, IRemoteGui
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("RemoteGuiViewToContractAdapter");
        /// <summary>
        /// The dispatcher whose thread runs the view's GUI call; it is supplied by whoever
        /// constructs the adapter.
        /// </summary>
        private readonly Dispatcher _mainDispatcher;
        private readonly RemoteGuiAddInView _view;

        public bool Alive => _view.Alive;
        public RemoteGuiViewToContractAdapter(RemoteGuiAddInView view, Dispatcher mainD)
        {
            _view = view;
            _mainDispatcher = mainD;
        }

        public bool ActivateMainGui()
        {
            try
            {
                bool success = false;

                ManualResetEvent allDone = new ManualResetEvent(false);
                // BeginInvoke only queues the lambda, so the caller blocks on allDone until the
                // lambda has stored the view's result. The caller must not be the dispatcher's own
                // thread, which would then be blocked and unable to run the queued work.
                _mainDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    success = _view.ActivateMainGui();
                    allDone.Set();
                }));

                allDone.WaitOne();
                return success;
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in RemoteView.ActivateMainGui", ex);
                throw SerializableException(ex);
            }
        }

        private Exception SerializableException(Exception e)
        {
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }
}
