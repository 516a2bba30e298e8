/*
 * Base for property panels that holds the selected items and runs item loading, toy swaps and
 * rebuild checks through one named queue, handled by a nested processor that calls the abstract
 * Rebuild, RebuildCheck and UpdateForToySwapIfNeeded in the order packets arrive. The public
 * methods mostly enqueue packets, so callers return before any rebuild runs. RebuildCheckPacket
 * and RebuildPacket are listed as latest-only types on the queue. The class also derives a window
 * title and a shared icon descriptor from Items, and keeps a flag that derived classes read to
 * skip rebuild checks during multi-edit.
 */
using GARSALIA.Core;
using System.Collections.Generic;
using UI.Interfaces.Data;
using System.Composition;
using UI.Interfaces.Settings;
using UI.BusinessLogic.ViewModels.Base;
using System.Threading.Tasks;
using System.Linq;
using UI.Localization;
using System.Threading;
using GARSALIA.Data.Framework;
using Prism.Events;
using UI.BusinessLogic;
using UI.Interfaces;

namespace UI.Navigation.ViewModels
{
	public abstract class PropertyPanelViewModelBase : PaneViewModelBase, IPropertyPanel
	{
		/// <summary>
		/// Derived classes fire ItemsChanged after each rebuild; Disposed is passed to the event
		/// manager's constructor.
		/// </summary>
		public enum Events
		{
			Disposed,
			ItemsChanged,
		}
		/// <summary>
		/// Replaced as a whole by LoadItemsBeforeRebuild when the queue handles a RebuildPacket.
		/// </summary>
		public GarsaliaThreadSafeList<object> Items { get; } = new GarsaliaThreadSafeList<object>();
		public AsyncEventManager<Events> EventManager { get; } = new AsyncEventManager<Events>(Events.Disposed);

		/// <summary>
		/// Multi-edit wrappers from the last rebuild, exposed as MultiProps and refreshed by
		/// EnableMultiEditRefreshes.
		/// </summary>
		protected readonly GarsaliaThreadSafeList<IRefreshable> _multiProperties = new GarsaliaThreadSafeList<IRefreshable>();
		protected readonly GarsaliaThreadSafeList<System.IDisposable> _refreshTokens = new GarsaliaThreadSafeList<System.IDisposable>();
		protected readonly GarsaliaQueueEx _queue = new GarsaliaQueueEx("PropertyMapQueue")
		{
			LatestOnlyTypes = new List<System.Type>
			{
				typeof(RebuildCheckPacket),
				typeof(RebuildPacket)
			}
		};

		private readonly PropertyMapQueueProcessor _queueProcessor;

		private readonly System.IDisposable _toyRenamedEventToken;
		/// <summary>
		/// While true, the derived RebuildCheck does nothing; set by SuppressMultiEditRefreshes and
		/// cleared by EnableMultiEditRefreshes.
		/// </summary>
		protected bool _suppressRefreshes;

		protected PropertyPanelViewModelBase(IFacade facade) : base(facade, true, true, true)
		{
			// The processor is created and started in the base constructor, which runs before any
			// derived constructor body.
			_queueProcessor = new PropertyMapQueueProcessor(_queue, this);
			_toyRenamedEventToken = facade.EventAggregator.GetEvent<ToyRenamedEvent>().Subscribe(renamedToy =>
			{
				// The title names a toy only for a single item, so a rename matters only when that
				// item is the renamed toy.
				if (Items.Count == 1)
				{
					if (Items[0] is IToyViewModel toyVm && toyVm.GetToy() == renamedToy)
					{
						RaisePropertyChanged(nameof(TitleForPropertiesWindow));
					}
				}
			});
		}

		public string TitleForPropertiesWindow
		{
			get
			{
				var baseResult = Strings.Properties;
				if (Items == null || Items.Count == 0) return baseResult;

				if (Items.Count == 1)
				{
					var toy = (Items[0] as IToyViewModel)?.GetToy();
					if (toy == null) return baseResult;

					return $"{baseResult} [{toy.Name}]";
				}
				// Items.Count fills {0} in the localized text and the base label fills {1}, so
				// with three items the label is followed by that text for 3.
				return string.Format("{1} " + Strings.__0__items_, Items.Count, baseResult);
			}
		}

		public ITreeNodeDescriptor FirstNodeDescriptor
		{
			get
			{
				// Items that are not descriptors are ignored; the first descriptor is returned
				// only when every descriptor shares its IconResource, otherwise null.
				var firstDescriptor = Items.OfType<ITreeNodeDescriptor>().FirstOrDefault();
				if (firstDescriptor == null) return null;

				if (Items.OfType<ITreeNodeDescriptor>().All(i => i.IconResource == firstDescriptor.IconResource))
				{
					return firstDescriptor;
				}
				return null;
			}
		}

		public void UpdateForToySwap(IToyViewModel oldVm, IToyViewModel newVm)
		{
			// Queued so the swap runs in order with pending loads and rebuilds.
			_queue.Enqueue(new SwapToyAndRebuildPacket() { NewViewModel = newVm, OldViewModel = oldVm });
		}

		public void SuppressMultiEditRefreshes()
		{
			_suppressRefreshes = true;
		}

		/// <summary>
		/// Once edits resume, every tracked wrapper is refreshed through the facade and a
		/// RebuildCheck is queued to see whether the map changed.
		/// </summary>
		public async Task EnableMultiEditRefreshes()
		{
			_suppressRefreshes = false;
			foreach (var multi in _multiProperties.ToList()) //gets tricky if the properties are removed from the list while we're iterating them
			{
				if (multi != null)
				{
					Facade.RequestRefresh(multi);
				}
			}
			_queue.Enqueue(new RebuildCheckPacket());
		}

		public void RemoveItemFromPanel(IToyViewModel toyVmToRemove)
		{
			if (!Items.Contains(toyVmToRemove)) return;

			Items.Remove(toyVmToRemove);
			// A null ToLoad leaves Items as they are, so the queued rebuild works on the list
			// after this removal.
			_queue.Enqueue(new RebuildPacket(null, true));
		}

		private void LoadItemsBeforeRebuild(IEnumerable<object> toLoad)
		{
			// Null entries are dropped; a null toLoad leaves Items untouched.
			if (toLoad != null) Items.Synchronize(toLoad.Where(i => i != null).ToList());
		}

		public void LoadItems(IEnumerable<object> toLoad) //should include all the new items at once (for multi edit support)
		{
			_queue.Enqueue(new RebuildPacket(toLoad));
		}

		protected abstract Task UpdateForToySwapIfNeeded(IToyViewModel oldVm, IToyViewModel newVm);
		protected abstract Task Rebuild();
		protected abstract Task<bool> RebuildCheck();

		public GarsaliaThreadSafeList<IRefreshable> MultiProps => _multiProperties;

		/// <summary>
		/// Items are cleared first, then the processor, rename subscription and event manager are
		/// disposed before the base.
		/// </summary>
		protected override void OnDispose()
		{
			Items.Clear();
			
			_queueProcessor?.Dispose();
			_toyRenamedEventToken.Dispose();
			EventManager.Dispose();
			base.OnDispose();
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			RaisePropertyChanged(nameof(TitleForPropertiesWindow));
		}

		protected class RebuildCheckPacket { }
		protected class RebuildPacket
		{
			public IEnumerable<object> ToLoad { get; }
			public bool EvenIfClosed { get; }

			public RebuildPacket(IEnumerable<object> toLoad, bool evenIfClosed = false)
			{
				ToLoad = toLoad;
				EvenIfClosed = evenIfClosed;
			}
		}

		private class PropertyMapQueueProcessor : GarsaliaQueueProcessor
		{
			private readonly PropertyPanelViewModelBase _propertyMap;

			public PropertyMapQueueProcessor(GarsaliaQueue queue, PropertyPanelViewModelBase myMap) : base(queue)
			{
				_propertyMap = myMap;
				StartProcessor(ThreadPriority.Normal, true);
			}

			public override async Task OnProcessData(List<object> data)
			{
				foreach (var t in data)
				{
					// Checked per packet, so the rest of a batch is dropped once disposed or while
					// QueueShieldActive is set.
					if (_disposed || _propertyMap == null || QueueShieldActive) return;
					switch (t)
					{
						case RebuildCheckPacket _ :
							await _propertyMap.RebuildCheck();
							break;
						// Items are loaded before rebuilding so Rebuild sees the new selection;
						// packet types not matched here are ignored.
						case RebuildPacket cPacket :
							_propertyMap.LoadItemsBeforeRebuild(cPacket.ToLoad);
							await _propertyMap.Rebuild();
							break;
						case QueueMarker descPacket:
							descPacket.ProcessMarkerPacket();
							break;
						case SwapToyAndRebuildPacket swapPacket:
							await _propertyMap.UpdateForToySwapIfNeeded(swapPacket.OldViewModel, swapPacket.NewViewModel);
							break;
					}
				}
			}
		}
	}
}
