/*
 * Tray pane listing the connected instruments held by the facade's instrument manager, with an
 * open flag for the tray. Three subscriptions re-raise ConnectedInstruments when a facade is
 * generated, when an instrument connects and when one is removed from display, which also closes
 * the tray. The tokens are disposed in OnDispose before the base.
 */
using System.Collections.Generic;
using System.Composition;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.Navigation.ViewModels.Tree
{
	[Export]
	public class InstrumentTrayViewModel : PaneViewModelBase
	{
		private bool _instrumentTrayOpen;

		/// <summary>
		/// Read from the facade on each access, so raising the change makes bindings fetch the
		/// current list; null when Facade is null.
		/// </summary>
		public List<IInstrumentToyViewModel> ConnectedInstruments => Facade?.InstManager.ConnectedInstruments;

		public bool InstrumentTrayOpen
		{
			get => _instrumentTrayOpen;
			set
			{
				// Unchanged values raise no notification.
				if (value == _instrumentTrayOpen) return;

				_instrumentTrayOpen = value;
				RaisePropertyChanged(nameof(InstrumentTrayOpen));
			}
		}

		private readonly System.IDisposable _didGenerateFacadeEventToken;
		private readonly System.IDisposable _removeFromInstrumentsDisplayEventToken;
		private readonly System.IDisposable _instrumentConnectedEventToken;
		public InstrumentTrayViewModel(IFacade facade) : base(facade, false, false, false)
		{
			_didGenerateFacadeEventToken = Notifier.RegisterAppEvent(AppProjectEvent.DidGenerateFacade, async s =>
			{
				RaisePropertyChanged(nameof(ConnectedInstruments));
			});

			_removeFromInstrumentsDisplayEventToken = Aggregator.GetEvent<RemoveFromInstrumentsDisplayEvent>().Subscribe(i=>
			{
				RaisePropertyChanged(nameof(ConnectedInstruments));
				InstrumentTrayOpen = false;
			});

			_instrumentConnectedEventToken = Aggregator.GetEvent<InstrumentConnectedEvent>().Subscribe(i =>
			{
				// Disconnections do not refresh the list here.
				if (i.Connected)
				{
					RaisePropertyChanged(nameof(ConnectedInstruments));
				}

			});
		}

		protected override void OnDispose()
		{
			_didGenerateFacadeEventToken.Dispose();
			_removeFromInstrumentsDisplayEventToken.Dispose();
			_instrumentConnectedEventToken.Dispose();
			base.OnDispose();
		}
	}
}
