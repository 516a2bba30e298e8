/*
 * Holds a modal status dialog for a running operation that appears only if the operation is still
 * running 500 ms after the view model is created. A one-shot timer fires on a timer thread and
 * shows the dialog unless the view model has been disposed by then; Completed closes and disposes
 * it, which also stops the timer. Status text and progress are forwarded to updater objects the
 * view binds to, with a progress updater created on first use. The cancel command disables itself
 * after one use and either hands cancellation to the consumer's callback on a thread-pool task or
 * closes the dialog itself.
 */
using System;
using System.Composition;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels
{
	[Export]
	public class StatusDialogViewModel : ViewBoss
	{
        private readonly Guid _blockerID;//allows us to keep track of the blocker in a multithreaded app
		private AsyncDelegateCommand _onCancel;
        private Timer _showTimer;
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("BlockUserVM");

		/// <summary>
		/// Run when the user cancels; when it is null, cancelling just closes the dialog.
		/// </summary>
		public Action ConsumerCancelResponse
		{
			get;
			set;
		}

        public IUpdateProgress ProgressUpdater
        {
            get;
            protected set;
        }

        public StatusUpdater StatusUpdater
        {
            get;
            protected set;
        }

        /// <summary>How long an operation runs before its status dialog is shown.</summary>
        private const int ShowDelayMilliseconds = 500;

        public StatusDialogViewModel() : this(false, null)
        {
        }

        /// <summary>
        /// Blocks the user with a modal status dialog once the delay has passed; isVisible false
        /// keeps it hidden (null shows it).
        /// </summary>
        public StatusDialogViewModel(bool? isVisible, StatusUpdater statusUpdate, IUpdateProgress progressUpdate = null)
            : base(new WindowParameters(modal: true))
        {
            _blockerID = Guid.NewGuid();
            StatusUpdater = statusUpdate;
            ProgressUpdater = progressUpdate;
            // Both null and true start the timer; only false skips it, so no timer exists and the
            // dialog is never shown from here.
            if (isVisible != false)
            {
                InitializeAndStartTimer(ShowDelayMilliseconds);
            }
        }

        private void InitializeAndStartTimer(int delay)
        {
            // AutoReset false makes the timer fire once only.
            _showTimer = new Timer(delay)
            {
                AutoReset = false
            };
			
			// Elapsed is raised on a thread-pool thread, so it can race with disposal;
			// CheckToShowAfterDelay checks _disposed first.
			_showTimer.Elapsed += CheckToShowAfterDelay;
			_showTimer.Enabled = true;
        }

        private void CheckToShowAfterDelay(object source, ElapsedEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            ShowAndForget();
        }

        protected override void OnDispose()
        {
            // Stopping the timer before the delay passes means a short operation never shows the
            // dialog.
            _showTimer?.Stop();
            _showTimer?.Dispose();

            ForceClose();

            base.OnDispose();
        }

        public void Completed()
        {
            // OnDispose calls ForceClose again, so the dialog is closed whichever of the two paths
            // runs.
            ForceClose();
            Dispose();
        }

        public void UpdateStatus(string header, string message)
        {
            StatusUpdater.Update(header, message);
        }

        public void UpdateStatus(string message)
        {
            StatusUpdater.Update(message);
        }

        public void UpdateProgress(ulong count, ulong total)
        {
            // For a dialog built without a progress updater, UpdateProgress(3, 10) creates one,
            // notifies the view that the property changed, then passes 3 of 10 to it.
            if (ProgressUpdater == null)
            {
                ProgressUpdater = new ProgressUpdater();
                RaisePropertyChanged(nameof(ProgressUpdater));
            }

            ProgressUpdater.UpdateProgress(count, total);
        }

        public ICommand OnCancel
        {
            get
            {
                if (_onCancel == null)
                {
                    // Local captured by both the execute and CanExecute delegates; once set it
                    // stays true, so cancel runs at most once per command instance.
                    var cancelling = false;
                    _onCancel = new AsyncDelegateCommand(async _ =>
                        {
                        
                            logger.Debug("canceling blocker - " + _blockerID.ToString());
                            cancelling = true;
                            // Re-querying CanExecute right away disables the cancel button before
                            // the slower steps below.
                            _onCancel.RaiseCanExecuteChangedOnUi();
                            UpdateStatus(Strings.CancellingOperation);

                            if (ConsumerCancelResponse != null)
                            {
                                // The callback runs on a thread-pool task that is not awaited, so
                                // the command returns at once; the dialog is not closed here and
                                // closing is left to the consumer.
                                Task.Run(() =>
                                {
                                    ConsumerCancelResponse?.Invoke();
                                });
                            }
                            else
                            {
                                ForceClose();
                            }
                        }, 
						_ => StatusUpdater.IsCancelable && !cancelling);
                }

                return _onCancel;
            }
        }
	}
}
