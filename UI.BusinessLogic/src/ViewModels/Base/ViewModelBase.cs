using Prism.Events;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Settings;
using GARSALIA.Core;
using UI.Interfaces;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels.Base
{
	/// <summary>
	/// A View Model Base class that takes care of a few behaviors
	/// of the ViewModel.  It has the following features:
	/// - Support for Recalcing when units are changed
	/// - Support for refreshing after a culture changed 
	/// </summary>
	public abstract class ViewModelBase : RefreshableVmBase, IViewStateAware
	{
		/// <summary>
		/// Kept so a facade swap knows which subscriptions to rebuild on the new facade.
		/// </summary>
		private readonly bool _reactToUnitChangeEvent;
		private readonly bool _reactToWorkingFrameChangeEvent;

		private IFacade _facade;
		private readonly bool _manageFacade;

		// ReSharper disable once InconsistentNaming
		protected System.WeakReference<IGarsaliaWindow> _window;

		private IDisposable _workingFrameToken;
		private readonly IDisposable _optionsToken;
		private IDisposable _unitsToken;
		private readonly IDisposable _didGenerateFacadeEventToken;
		private IDisposable _cultureChangedToken;

		/// <summary>
		/// This constructor allows you to specify a lot of options about how you
		/// want to interact with the ui, and how the base class will handle
		/// certain events that happen in the system.
		/// 
		/// If you attempt to handle these events yourself, it's safer not to 
		/// do so in the constructor section of the class that subclasses this
		/// one, but rather do it after the construcotor base class has been 
		/// called.
		/// </summary>
		/// <param name="reactToUnitChangeEvent">
		///    Set this to true if you'd like the view model to be notified when a
		///    unit changed event has occurred.  By default, it will call ProcessorRefresh
		///    on itself and any children.
		/// </param>
		/// <param name="reactToWorkingFrameChangeEvent">
		///    Set this to true if you'd like the view model to be notified when any
		///    event has occurred to the working frame manager.
		/// </param>
		/// <param name="reactToApplicationOptionsChangeEvent">
		///    Set this to true if you'd like the view model to react to the application
		///    options changing.
		/// </param>
		/// <param name="manageFacade">
		///    Set this to true if you'd like the ViewModel base to aggregate event
		///    handling for facade swaps and set the value of the facade for you.  This
		///    should really always be true.
		/// </param>
		/// <param name="facade">
		///    You can optionally send in a facade to use here.  If you are not using a facade,
		///    you might want to set this to null.
		/// </param>
		protected ViewModelBase(
			bool reactToUnitChangeEvent = true,
			bool reactToWorkingFrameChangeEvent = true,
			bool reactToApplicationOptionsChangeEvent = true,
			bool manageFacade = true,
			IFacade facade = null)
		{
			_reactToUnitChangeEvent = reactToUnitChangeEvent;
			_reactToWorkingFrameChangeEvent = reactToWorkingFrameChangeEvent;

			// Only managed view models follow facade swaps. Otherwise the facade is fixed for
			// their lifetime.
			if (manageFacade)
			{
				_didGenerateFacadeEventToken = 
                    Notifier.RegisterAppEvent(AppProjectEvent.DidGenerateFacade, OnFacadeSwappedOut);
			}
			_manageFacade = manageFacade;

			// An explicit facade wins over ActiveFacade. With manageFacade false and no facade,
			// Facade stays null and no frame events are watched.
			if (facade != null)
			{
				Facade = facade;
			}
			else if (_manageFacade)
			{
				Facade = ActiveFacade;
			}

			// We only need to watch unit changed events
			// on properties in the facade
			if (_reactToUnitChangeEvent && Facade != null)
			{
				// Facade?. covers the facade being cleared later while this registration is still
				// alive.
				_unitsToken = Facade.Settings.UnitsProfile.EventManager.Register(UnitsEvents.UnitsChanged,
					() => Facade?.RequestRefresh(this));

			}

			// Tests Facade, so this covers both an explicit facade and ActiveFacade.
			if (_reactToWorkingFrameChangeEvent && Facade != null)
			{
				_workingFrameToken = Facade.WorkingFrameManager.Notifier.Register(WorkingFrameEvents.Changed, 
					async _ => Facade?.RequestRefresh(this));
            }

			if (reactToApplicationOptionsChangeEvent)
			{
				// Not tied to a facade, so it survives swaps. While Facade is null an option
				// change does nothing.
				_optionsToken = Aggregator.GetEvent<ApplicationOptionChanged>().Subscribe(_ => Facade?.RequestRefresh(this));
			}

			ObserveCultureChanged(OnCultureChanged);
		}

		/// <summary>
		/// When a facade is swapped out, pick up the active facade
		/// and register again for its events.
		/// </summary>
		protected virtual async Task OnFacadeSwappedOut(object param)
		{
			if (_manageFacade)
			{
				Facade = ActiveFacade;
                // Old subscriptions are dropped before re-registering so the previous facade's
                // events no longer reach this view model.
                _unitsToken?.Dispose();
				_workingFrameToken?.Dispose();
				// With no active facade the view model stays unsubscribed until the next swap
				// event.
				if (Facade == null)
				{
					return;
				}
				if (_reactToWorkingFrameChangeEvent)
				{
					_workingFrameToken = Facade.WorkingFrameManager.Notifier.Register(WorkingFrameEvents.Changed,
						async _ => Facade?.RequestRefresh(this));
				}
				// We only need to watch unit changed events
				// on properties in the facade
				if (_reactToUnitChangeEvent)
				{
					_unitsToken = Facade.Settings.UnitsProfile.EventManager.Register(UnitsEvents.UnitsChanged,
						() => Facade?.RequestRefresh(this));

				}
			}
		}

		/// <summary>
		/// Gives the current facade to the subclass for use and operation
		/// </summary>
		[Display(AutoGenerateField = false)]
		public virtual IFacade Facade
		{
			get => _facade;
			set
			{
				// Same reference: no PropertyChanged is raised.
				if (_facade == value)
				{
					return;
				}
				_facade = value;
				RaisePropertyChanged("Facade");
			}
		}

		/// <summary>
		/// Gives the current state of the application at runtime
		/// </summary>
		[Display(AutoGenerateField = false)]
		public ApplicationRuntimeState RunTime => ApplicationRuntimeState.Instance;
		
		/// <summary>
		/// Get the current facade out of the Injector
		/// </summary>
		public static IFacade ActiveFacade => Injector.GetInstance<IFacade>();

		/// <summary>
		/// Sets up a listener for when the current culture has been changed
		/// on a non-unit or non-ui test, and signals the onChanged method
		/// when that happens.
		/// </summary>
		/// <param name="onChanged"></param>
		protected void ObserveCultureChanged(Action onChanged)
		{
			// In unit tests nothing is registered, so onChanged never runs there.
			if(!Globals.InUnitTest)
				_cultureChangedToken = Globals.CultureChangedEvent.Register(CultureEvents.CultureChanged,
					_ => onChanged?.Invoke());

		}

		protected override void OnDispose()
		{
			// Subscriptions go before base teardown so no handler fires into a half-disposed view
			// model.
			_didGenerateFacadeEventToken?.Dispose();
			_cultureChangedToken?.Dispose();
			_workingFrameToken?.Dispose();
			_unitsToken?.Dispose();
			_optionsToken?.Dispose();
			base.OnDispose();
		}

		/// <summary>
		/// This is the window that is displaying this vm.  It might be null
		/// if there is no 1-1 correspondence of this viewmodel with a window,
		/// (e.g. if this vm is composed of other viewmodels)
		/// 
		/// Careful: There is no guarantee that they vm will be loaded and have 
		/// a valid window when the constructor has been called.  Do not access 
		/// this member until Load has been called to make sure the vm has
		/// been given a window uniqueness.
		/// </summary>
		protected IGarsaliaWindow GetWindow
		{
			get
			{
				IGarsaliaWindow window = null;
				// Null before Load, after Load(null), or once the window has been collected.
				_window?.TryGetTarget(out window);
				return window;
			}
		}

		/// <summary>
		/// Note: This should not be abstract anymore, since it is an IViewStateAware class.
		/// </summary>
		/// <param name="window"></param>
		public virtual void Load(IGarsaliaWindow window = null)
		{
			// Weak, so this view model never keeps a closed window alive.
			_window = new WeakReference<IGarsaliaWindow>(window);
        }
        public virtual void Unload() { }
	}

	/// <summary>
	/// Holds the notification sequence as passed in. It is not enumerated here.
	/// </summary>
	public class ThingsChangedPayload
	{
		public ThingsChangedPayload(System.Collections.Generic.IEnumerable<GARSALIA.Data.Framework.BuildingChangeNotification> notifications)
		{
			Notifications = notifications;
		}

		public System.Collections.Generic.IEnumerable<GARSALIA.Data.Framework.BuildingChangeNotification> Notifications { get; }
	}
}
