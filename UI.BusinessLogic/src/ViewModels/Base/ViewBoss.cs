using GARSALIA.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UI.BusinessLogic.Helpers;
using UI.Interfaces;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Base
{
	/// <summary>
	/// When passed to ViewBoss, Show goes through the dialog service instead of a region.
	/// ForceCloseOnNewFacade is on by default.
	/// </summary>
	public class WindowParameters
	{
		public WindowParameters(Action onClose = null, 
			bool modal = false, 
			IGarsaliaWindow parent = null, 
			bool useDefaultParent = true,
			bool forceCloseOnNewFacade = true,
			bool dismissOnScreenCaptured = false,
			bool canMaximize = false,
			bool includePrintPreview = false,
			bool minimizeButton = false)
		{
			DismissOnScreenCaptured = dismissOnScreenCaptured;
			CanMaximize = canMaximize;
			IncludePrintPreview = includePrintPreview;
			MinimizeButton = minimizeButton;
			OnClose = onClose;
			Modal = modal;
			Parent = parent;
			UseDefaultParent = useDefaultParent;
			ForceCloseOnNewFacade = forceCloseOnNewFacade;
		}

		public Action OnClose { get; }
		public bool Modal { get; }
		public IGarsaliaWindow Parent { get; }
		public bool UseDefaultParent { get; }
		public bool ForceCloseOnNewFacade { get; }
		public bool DismissOnScreenCaptured { get; }
		public bool CanMaximize { get; }
		public bool IncludePrintPreview { get; }
		public bool MinimizeButton { get; }
		public IGarsaliaWindow OwnedBy { get; set; }
		public bool SizeToContent { get; set; }
	}

	/// <summary>
	/// This class is used as a virtual base class for all view model
	/// dialogs so that they get a reasonably good start on localizing
	/// anything that needs it.
	/// </summary>
	public abstract class ViewBoss : ViewModelBase, IViewBoss
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ViewBossBase");

		/// <summary>
		/// Guards _shown and _showRequested so Show, ForceClose and OnDispose agree on whether a
		/// show is in progress.
		/// </summary>
		private readonly object _safety = new object();
		private readonly WindowParameters _winParams;
		private readonly IDisposable _facadeWillDieToken;

		private static IGarsaliaDialogService Service => Injector.GetInstance<IGarsaliaDialogService>();
		private static IGarsaliaRegionManager RegionManager => Injector.GetInstance<IGarsaliaRegionManager>();

		private bool _shown;

		protected IView _view;

		private string _regionName;

		// Used to make sure the vm doesn't dispose itself before it has
		// had a chance to show up
		private ManualResetEventSlim _showRequested;

		// Possible optional arguments sent in during construction
		protected ViewBoss(WindowParameters winParams = null,
			string regionName = null,
			bool reactToUnitChangeEvent = true,
			bool reactToWorkingFrameChangeEvent = true,
			bool reactToApplicationOptionsChangeEvent = true,
			bool manageFacade = true,
			IFacade facade = null)
			: base(
				reactToUnitChangeEvent,
				reactToWorkingFrameChangeEvent,
				reactToApplicationOptionsChangeEvent,
				manageFacade,
				facade
				)
		{
			_regionName = regionName;
			_winParams = winParams;
			ObserveCultureChanged(() => RaisePropertyChanged("Title"));

			// Region-hosted view models (no winParams) never subscribe, so they are not closed
			// when their facade dies.
			if (winParams?.ForceCloseOnNewFacade == true)
            {
				_facadeWillDieToken = Notifier.RegisterAppEvent(AppProjectEvent.FacadeWillDie, OnFacadeWillDieEvent);
			}
		}

		private async Task OnFacadeWillDieEvent(object arg)
        {
			// Reference comparison: only the death of the facade this view model holds closes it.
			if (arg == Facade)
            {
				ForceClose();
            }
        }

        /// <summary>
        /// This is an optional function that can be
        /// specified to run just before showing the
        /// dialog.  This will happen on the ui thread.
        /// </summary>
        protected virtual Action PreviewShow => null;

		/// <summary>
		/// Happens in ShowAndForget to get rid of a warning for a non-awaited async task
		/// If you really want to await it, use the await version (it returns a task)
		/// </summary>
		public async void ShowAndForget() => await Show();

		/// <summary>
		/// Shows the viewmodel on a non-ui thread,
		/// waits for the thread to finish (finish meaning shown)
		/// then returns
		/// </summary>
		public async Task Show()
		{
			lock (_safety)
			{
				// A second Show does nothing, and a disposed view model is never shown.
				if (_shown || _disposed)
				{
					return;
				}

				_shown = true;
				// Created under the lock so OnDispose and ForceClose block until this show
				// completes or Load runs.
				_showRequested = new ManualResetEventSlim(false);
			}

			try
			{
			PreviewShow?.Invoke();

			// If they have sent in window parameters,
			// then used those bad boys.  The method
			// taking the parameters is the same method
			// for showing a dialog.  So, make either
			// don't block or block.  We'll await the
			// method ourselves
            if (_winParams != null)
            {
				if (_winParams.Modal)
				{
					await Service.ShowDialog(
						this,
						_winParams.Parent,
						_winParams.UseDefaultParent
					);
				}
				else
				{
					// We don't want to block this thread,
					// and we want to know when we are done

					ManualResetEvent allDone = new ManualResetEvent(false);
					// OnClose is only used on this non-modal path. It runs after allDone is set,
					// when the service reports the window closed.
					Service.Show(
						this,
						() =>
						{
							// When closed, the viewboss is done
							allDone.Set();
							_winParams.OnClose?.Invoke();
						},
						_winParams.Parent,
						_winParams.UseDefaultParent);

					// Waits on a pool thread so the caller isn't blocked, but the returned task
					// only completes once the window closes.
					await Task.Run(() => allDone.WaitOne());
				}
            }
			else if (!string.IsNullOrWhiteSpace(_regionName))
			{
				// View creation and the region swap run on the dispatcher. The region is emptied
				// first, so this view replaces whatever was shown there.
				await Dispatcher.BeginInvoke(async () =>
				{
					// Disposed on the UI thread while this was queued: no view is made or shown.
					if (_disposed)
					{
						return;
					}
					_view = GetView();
					_view.DataContext = this;
					await RegionManager.EmptyAndAddToRegion(_regionName, ()=> _view);
				});
			}
			}
			finally
			{
				// With neither window parameters nor a region, this is reached at once and nothing is
				// displayed.
				_showRequested.Set();
			}
		}

		private IView GetView()
		{
			string className = GetType().Name;
			// Every "Model" is removed, e.g. "ModelListViewModel" becomes "ListView".
			string viewName = className.Replace("Model", "");
			logger.Debug($"Creating view for {className} named {viewName}");

			try
			{
				// An override name skips the derived one. Returns null if the resolved instance is
				// not an IView.
				object inst = Injector.GetInstance(ReflectionHelper.GetView(MatchingViewOverride ?? viewName));
				// ReSharper disable once SuspiciousTypeConversion.Global
				return inst as IView;
			}
			catch
			{
				logger.Error("Unable to get instance of view '" + viewName + "'.");
				// Rethrown after logging, so a missing view fails Show rather than returning
				// quietly.
				throw;
			}
		}

		public override void Load(IGarsaliaWindow window = null)
		{
			// Load can arrive while the window is still open, so waiters are released here instead
			// of at close.
			_showRequested?.Set();
			base.Load(window);
		}

		/// <summary>
		///	Dispose of the vm && view and any tokens we might be
		/// holding onto after we have shown once.
		/// If we have been shown, we are owned by someone else.  Just
		/// remove the region in which we are shown.
		/// </summary>
		protected override void OnDispose()
		{
			// Blocks until any started show has completed. If Show was never called,
			// _showRequested is null and this returns at once. On the UI thread a pending show
			// can't run while this blocks, so it is not waited for there; it then shows nothing.
			lock (_safety)
			{
				if (_showRequested?.IsSet == false && !Dispatcher.CheckAccess())
				{
					_showRequested.Wait();
				}
			}
			// Unsubscribed before teardown so a dying facade can't raise ForceClose on a disposed
			// view model.
			_facadeWillDieToken?.Dispose();
			logger.Debug("Disposing " + GetType().Name + " vm and view");
			base.OnDispose();
			(_view as IDisposable)?.Dispose();

			// Only region-hosted views are removed here. Dialog windows are not closed by
			// disposal.
			if (!string.IsNullOrWhiteSpace(_regionName) && _view != null)
			{
				RegionManager.RemoveFromRegion(_regionName, _view);
			}
		}

		/// <summary>
		/// Override this class so that a class w/ a valid view can be rendered
		/// </summary>
		public virtual string MatchingViewOverride => null;

		/// <summary>
		/// If you want your dialog to be a certain size, override
		/// this method with the left, bottom, right, height values
		/// </summary>
		protected virtual (double, double, double, double)? PaneSize => null;

		public virtual GarsaliaWindowState WindowState { get; set; }

		public event EventHandler CloseDialog;

		public virtual bool Closing()
		{
			return true;
		}

		public virtual void OnUserCanceled()
		{ }

		public virtual string Title => null;

		/// <summary>
		/// Waits for a pending show so CloseDialog isn't raised before a window exists to listen
		/// for it.
		/// </summary>
		public virtual void ForceClose()
		{
			lock (_safety)
			{
				_showRequested?.Wait();
			}
			CloseDialog?.Invoke(this, EventArgs.Empty);
		}

		public virtual bool CanResize => false;
		public virtual bool SizeToContentManual => false;
	}
}
