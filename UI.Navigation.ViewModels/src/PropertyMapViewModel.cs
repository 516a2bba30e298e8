/*
 * Builds and maintains a property map for the items loaded in a property panel, and rebuilds it
 * when a toy is swapped or when a fresh map no longer equals the current one. Rebuild disposes the
 * Refresh registrations and clears the multi-edit wrappers, then InnerRebuild adopts or creates a
 * map, prepares each property's data context, fires ItemsChanged and registers on each toy's
 * Refresh event to enqueue a RebuildCheckPacket. RebuildCheck builds a temporary map and either
 * passes it to the next rebuild through _newMap or refreshes existing values and discards it.
 */
using GARSALIA.Core;
using System.Collections.Generic;
using UI.Interfaces.Data;
using System.Composition;
using UI.Interfaces.Settings;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.Mapping;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Logging;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using UI.BusinessLogic;
using UI.BusinessLogic.Bindables;
using UI.Interfaces;

namespace UI.Navigation.ViewModels
{
	[Export(typeof(IMultiPanel))]
	[Export(typeof(IPropertyMap))]
	public class PropertyMapViewModel : PropertyPanelViewModelBase, IPropertyMap
	{
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PropertyMapViewModel");

		public PropertyMapViewModel(IFacade facade) : base(facade)
		{
		}

		/// <summary>
		/// Set only when exactly one item is loaded and its type carries a TemplateAttribute with a
		/// non-blank key; reset to null at the start of every rebuild.
		/// </summary>
		public string SingleTemplate { get; private set; }
		public ContainerMap Map { get; private set; }
		/// <summary>
		/// Map produced by RebuildCheck that InnerRebuild adopts instead of creating another; it is
		/// cleared once consumed, so later rebuilds create their own map.
		/// </summary>
		private ContainerMap _newMap;

		protected override async Task UpdateForToySwapIfNeeded(IToyViewModel oldVm, IToyViewModel newVm)
		{
			var itemsChanged = Items.ReplaceAll(oldVm, newVm);
			// A rebuild is needed if oldVm was replaced in Items or if newVm sits anywhere among
			// the current items' nested refreshable properties, since either way the shown
			// properties change.
			if (itemsChanged > 0 || IsInPanel(newVm))
			{
				await Rebuild();
			}
		}

		private bool IsInPanel(IToyViewModel toMatch)
		{
			foreach (var property in Items.OfType<RefreshableVmBase>())
			{
				if (SearchDescendants(property, toMatch)) return true;
			}
			return false;
		}

		/// <summary>
		/// Depth-first search by reference: start itself, then its direct refreshable properties,
		/// then each of them recursively.
		/// </summary>
		private static bool SearchDescendants(RefreshableVmBase start, IToyViewModel toMatch)
		{
			if (start == toMatch) return true;
			var tt = start.GetRefreshableProperties().OfType<RefreshableVmBase>().ToList();
			if (tt.OfType<IToyViewModel>().Contains(toMatch)) return true;
			foreach (var refreshable in tt)
			{
				if (SearchDescendants(refreshable, toMatch)) return true;
			}
			return false;
		}

		protected override async Task Rebuild()
		{
			// Old registrations are disposed so the previous toys' Refresh events stop enqueuing
			// checks; InnerRebuild registers fresh ones for the current items.
			_refreshTokens.ToList().ForEach(t => t?.Dispose());
			_refreshTokens.Clear();
			_multiProperties.Clear();
			await InnerRebuild();
		}

		protected async Task InnerRebuild()
		{
			if (_disposed) return;

			SingleTemplate = null;
			Map?.Dispose();
			Map = null;
			
			// Raised before the empty check so the title and icon also update when the panel is
			// emptied.
			RaisePropertyChanged(nameof(TitleForPropertiesWindow));
			RaisePropertyChanged(nameof(FirstNodeDescriptor));

			// With no items the map stays null, but listeners still receive ItemsChanged.
			if (Items == null || Items.Count == 0)
			{
				await EventManager.Fire(PropertyPanelViewModelBase.Events.ItemsChanged);
				return;
			}
			
			// Reusing the map from RebuildCheck avoids building the same map twice.
			Map = _newMap ?? await MapHelper.CreateMap(Items);
			_newMap = null;

			if (Items.Count == 1)
			{
				var t = Items[0].GetType().GetCustomAttribute<TemplateAttribute>();
				if (!string.IsNullOrWhiteSpace(t?.Key)) SingleTemplate = t.Key;
			}

			if (Map != null)
			{
				var allProps = Map.AllProperties();
				if (Items.Count == 1)
				{
					//For a single toy, we don't need to do any special wrapping, and the value setters can all be vanilla (no custom work with the multi-edit filter)
					foreach (var prop in allProps)
					{
						// With one toy the data context is the raw value, and it is reassigned on
						// each value change to keep them in step.
						prop.PreparedDataContext = prop.Value;
						prop.OnValueChanged(() =>
						{
							prop.PreparedDataContext = prop.Value;
						});
					}
				}
				else //do the multi-edit work
				{
					foreach (var prop in allProps)
					{
						// The wrapper spans the ValueSource of every synced property; if the
						// factory returns null, the data context is left unset and nothing is
						// tracked.
						var newTDisplay = MultiWrapper.Factory(Facade, prop.Property, new GarsaliaThreadSafeList<object>(prop.SyncedProperties.Select(p => (object)p.ValueSource)), () => this);
						if (newTDisplay != null)
						{
							prop.PreparedDataContext = newTDisplay;
							_multiProperties.Add(newTDisplay);
						}

						prop.OnValueChanged(() =>
						{
							// When the factory returns a new wrapper it replaces the old one in
							// both the data context and _multiProperties, keeping one tracked
							// wrapper per property.
							var oldRefreshable = newTDisplay;
							newTDisplay = MultiWrapper.Factory(Facade, prop.Property, new GarsaliaThreadSafeList<object>(prop.SyncedProperties.Select(p => (object)p.ValueSource)), () => this);
							if (newTDisplay != null)
							{
								prop.PreparedDataContext = newTDisplay;
								if (oldRefreshable != null && !_multiProperties.Remove(oldRefreshable))
								{
									Debugger.Break(); //means refreshable not properly removed
								}
								_multiProperties.Add(newTDisplay);
							}
						});
					}
				}	
			}
			logger.Debug($"{Map}");
			await EventManager.Fire(PropertyPanelViewModelBase.Events.ItemsChanged);

			// Each toy's Refresh only enqueues a check; the queue keeps the latest
			// check, so bursts collapse into one.
			foreach (var token in from toy in Items.OfType<IToyViewModel>()
				let token = toy.EventManager.Register(ToyVmEvent.Refresh, async () =>
				{
					//forced refresh when a numchannels property is changed
					_queue.Enqueue(new RebuildCheckPacket());
				})
				select token)
			{
				// Kept so Rebuild and OnDispose can unregister these handlers.
				_refreshTokens.Add(token);
			}
		}

		protected override async Task<bool> RebuildCheck()
		{
			bool result = false;
			if (!_suppressRefreshes) //this is the check for when the map should be being rebuilt
			{
				// Example: if a changed channel count adds properties, the maps differ, the
				// temporary map is stored in _newMap and Rebuild adopts it, returning true; when
				// they match, values are refreshed in place and false is returned, as it also is
				// while suppressed.
				var tempMap = await MapHelper.CreateMap(Items);
				if (!tempMap.Equals(Map))
				{
					logger.Debug("Property maps do not match; rebuilding props panel");
					_newMap = tempMap;
					await Rebuild();
					result = true;
				}
				else
				{
					Map?.UpdatePropertyValues();
					_multiProperties.ToList().ForEach(mm => mm?.ProcessorRefresh());
					tempMap.Dispose();
				}
			}
			return result;
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			if (Map == null) return;

			// Headers are re-raised so bindings reread their localized text.
			foreach (var display in Map.AllContainers())
			{
				display.RaisePropertyChanged(nameof(display.HeaderString));
			}

			foreach (var refer in _multiProperties.OfType<ICultureChanged>())
			{
				refer.OnCultureChanged();
			}
		}

		protected override void OnDispose()
		{
			base.OnDispose();

			// Refresh registrations are released here; the base handles the queue, items and
			// events.
			_refreshTokens.ToList().ForEach(t => t?.Dispose());
			_refreshTokens.Clear();
		}
	}
}
