/*
 * Combines several criteria sets into one displayed list. In Intersect mode it builds merged
 * multi-set items for criteria whose tag and index appear in every set. In Union mode it lists
 * every set's own items. UpdateCriteriaDetails rebuilds that list in place when the filter changes
 * or a refresh runs. It then re-registers for Refresh events on the toy view models behind the
 * listed criteria, so a change in any of them requests a refresh of this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.ViewModels.Criteria
{
	public class MultiCriteriaSetViewModel : RefreshableVmBase, ICriteriaSetViewModel
	{
		/// <summary>
		/// The same instance is edited in place by sync and move steps. UpdateCriteriaDetails casts
		/// it back to SafeObservableCollection, so it must stay that type.
		/// </summary>
		public IList<ICriteriaDetail> CriteriaItems { get; } = new SafeObservableCollection<ICriteriaDetail>{ NeverOnUiThread = false };

		private List<ICriteriaSetViewModel> _sets;
		private IFacade _facade;
		/// <summary>
		/// Holds one registration per distinct source toy view model, rebuilt on every update and
		/// disposed on dispose. An entry is null where the source view model was null.
		/// </summary>
		private List<IDisposable> _refreshTokens = new List<IDisposable>();
		private readonly Action _updateGridColVis;

		public MultiCriteriaSetViewModel(List<ICriteriaSetViewModel> sets, IFacade facade, Action updateGridColVis)
		{
			_facade = facade;
			_updateGridColVis = updateGridColVis;
			_sets = sets;
			// Builds the first list with CurrentFilter at its default enum value, which must be
			// Intersect or Union or this throws.
			UpdateCriteriaDetails();
		}

		public bool InTolerance()
		{
			// Returns true when there are no sets.
			return _sets.All(s => s.InTolerance());
		}

		/// <summary>
		/// Builds a fresh set on every read, concatenating each set's criteria in set order.
		/// </summary>
		public TolerancedCriteriaSet CriteriaSet => new TolerancedCriteriaSet()
		{
			CriteriaList = _sets.SelectMany(s => s.CriteriaSet.CriteriaList).ToList()
		};

		public TolerancedCriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
		{
			// Every call throws, so callers must not ask a combined set for criteria in a frame.
			throw new NotSupportedException();
		}

		private SelectableValue<FilterCriteriaItems> _filterBy;

		/// <summary>
		/// The item column is shown only in Union mode, where rows from different sets sit
		/// together.
		/// </summary>
		public bool ShowItemColumn => CurrentFilter == FilterCriteriaItems.Union;

		/// <summary>
		/// Setting this directly does not rebuild the list; only the FilterBy selection callback
		/// does.
		/// </summary>
		public FilterCriteriaItems CurrentFilter { get; set; }

		public SelectableValue<FilterCriteriaItems> FilterBy
		{
			get
			{
				// Created once on first read, with every FilterCriteriaItems value as an option.
				if (_filterBy == null)
				{
					_filterBy = new SelectableValue<FilterCriteriaItems>(
						false,
						() => Enum.GetValues(typeof(FilterCriteriaItems)).OfType<FilterCriteriaItems>().ToList(),
						() => CurrentFilter,
						() => "Filter By:",
						tooltip: DisplayPropertyTooltip.None,
						null,
						(item) => EnumHelper.GetLocalizationKey(item),
						null)
					{
						OnUserChanged = () =>
						{
							// The order matters. CurrentFilter must be set before the rebuild
							// reads it, and the grid column callback runs only after the rows
							// carry their new ItemNameColumnVisible value.
							CurrentFilter = _filterBy.CurrentSelection;
							UpdateCriteriaDetails();
							_updateGridColVis();
							return null;
						}
					};
				}
				return _filterBy;
			}
		}

		private void UpdateCriteriaDetails()
		{
			var safeCoc = (SafeObservableCollection<ICriteriaDetail>)CriteriaItems;
			// Change events stay off on the UI thread through the sync and the reorder, and are
			// turned back on at the end.
			safeCoc.ShutOffCollectionChangedEventsOnUiThread = true;

			// create new ones
			var criteriaDetails = new List<ICriteriaDetail>();

			if (CurrentFilter == FilterCriteriaItems.Intersect)
			{
				criteriaDetails = IntersectCriteria();
			}
			else if (CurrentFilter == FilterCriteriaItems.Union)
			{
				criteriaDetails = GetAllCriteria();
			}
			else
			{
				throw new ArgumentOutOfRangeException();
			}

			criteriaDetails.ForEach(c => c.ItemNameColumnVisible = ShowItemColumn);

			SynchronizeCollections(criteriaDetails);

			// subcribe to the Toys within the criteria by tracking their source types
			SubscribeToRefreshEventsForCriteriaItems();


			// Reorders the kept items to the newly built order, matching them by Equals, then
			// floats active ones to the top. OrderByDescending is stable, so [A, B active, C]
			// becomes [B, A, C].
			var safeListOld = safeCoc.ToList();
			var safeListNew = criteriaDetails.ToList();
			// order our collections to match
			var collectionAReorderedToMatchB = ClrExtensions.ReorderCollectionAToMatchOrderCollectionB(safeListOld, safeListNew,
				detail => criteriaDetails.FirstOrDefault(c => c.Equals(detail)));

			// float active ones to the top
			collectionAReorderedToMatchB = collectionAReorderedToMatchB.OrderByDescending(c => c.Active).ToList();
            // Applies the target order by moving items rather than by clearing and re-adding them.
            ClrExtensions.ReorderSafeObservableUsingMoveMethod(safeCoc, collectionAReorderedToMatchB);

			safeCoc.ShutOffCollectionChangedEventsOnUiThread = false;
		}

		/// <summary>
		/// Synchronize our bound collection by removing any nonexistent items and adding new ones
		/// This is targeted at skipping move events that are incurred on the UI thread due to clearing and adding
		/// items - especially notable with regards to our overall dragging performance in CriteriaFlyout
		/// </summary>
		private void SynchronizeCollections(List<ICriteriaDetail> newItems)
		{
			// Remove nonexistent items
			foreach (var currentCritDetail in CriteriaItems.ToList()
				.Where(currentCritDetail => !newItems.Any(newItem => newItem.Equals(currentCritDetail))))
			{
				// Dropped multi-details are disposed because this view model built them. Union
				// items belong to their own sets and are not disposed.
				CriteriaItems.Remove(currentCritDetail);
				(currentCritDetail as IMultiCriteriaDetail)?.Dispose();
			}

			// Add new items
			foreach (var newCritDetail in newItems)
			{
				// An existing equal item is kept and the new duplicate disposed. Existing [X, Y]
				// with new [Y', Z], where Y' equals Y, gives [Y, Z].
				if (!CriteriaItems.Any(oldItem => oldItem.Equals(newCritDetail)))
				{
					CriteriaItems.Add(newCritDetail);
				}
				else
				{
					(newCritDetail as IMultiCriteriaDetail)?.Dispose();
				}
			}
		}

		private void SubscribeToRefreshEventsForCriteriaItems()
		{
			// Old registrations are released first, so each update leaves one registration per
			// source.
			_refreshTokens.ForEach(t => t?.Dispose());
			_refreshTokens.Clear();

			var critSourceVms = new List<IToyViewModel>();
			foreach (var c in CriteriaItems)
			{
				if (c is IMultiCriteriaDetail multi)
				{
					// A multi-detail contributes the source view model of each detail it merges.
					critSourceVms.AddRange(multi.SourceCritDetails.Select(m => m.CriteriaSourceViewModel));
				}
				else
				{
					critSourceVms.Add(c.CriteriaSourceViewModel);
				}
			}

			// Distinct keeps a toy behind several criteria from registering twice. A null view
			// model adds a null token.
			critSourceVms.Distinct().ForEach(toyVm =>
				_refreshTokens.Add(toyVm?.EventManager.Register(ToyVmEvent.Refresh, () => _facade.RequestRefresh(this))));
		}

		/// <summary>
		/// Creates new crit detail items based on intersecting criteria sets
		/// </summary>
		private List<ICriteriaDetail> IntersectCriteria()
		{
			// find intersection between tags/indices across all criteria sets

			var intersection = _sets[0].CriteriaItems
				.Select(c => (tag: c.Tag, currentIndex: c.CurrentIndex))
				.ToList();

			// Needs at least one set, as _sets[0] throws on an empty list. Intersect keeps set 0's
			// order and drops repeats: set 0 with (L,0), (A,0), (L,1) and another set with (L,1),
			// (L,0) leaves (L,0), (L,1).
			for (var i = _sets.Count - 1; i > 0; i--)
			{
				var currCrits = _sets[i].CriteriaItems
					.Select(c => (tag: c.Tag, currentIndex: c.CurrentIndex))
					.ToList();

				intersection = intersection.Intersect(currCrits).ToList();
			}

			// Convert intersection of indices into crit detail items
			var criteriaDetails = new List<ICriteriaDetail>();

			foreach (var tuple in intersection)
			{
				var tag = tuple.tag;
				var currentIndex = tuple.currentIndex;

				// Gathers the matching item from every set. matches[0] always exists because each
				// key came from set 0.
				var matches = _sets.SelectMany(s => s.CriteriaItems).Where(c => c.Tag == tag && c.CurrentIndex == currentIndex).ToList();
				
				// The first match's type picks the merged detail type, and Cast expects every
				// match to share it. Anything that is neither GDT nor length is treated as an
				// angle.
				if (matches[0] is CriteriaDetailGDT)
				{
					criteriaDetails.Add(new MultiCriteriaDetailGDT(matches.Cast<CriteriaDetailGDT>().ToList(), _facade));
				}
				else if (matches[0] is CriteriaDetailLength)
				{
					criteriaDetails.Add(new MultiCriteriaDetailLength(matches.Cast<CriteriaDetailViewModel<LengthValue, DisplayLength>>().ToList(), _facade));
				}
				else
				{
					criteriaDetails.Add(new MultiCriteriaDetailAngle(matches.Cast<CriteriaDetailViewModel<AngleValue, DisplayAngle>>().ToList(), _facade));
				}
			}

			return criteriaDetails;
		}

		private List<ICriteriaDetail> GetAllCriteria()
		{
			// Returns the sets' own item instances, not copies.
			return _sets.SelectMany(s => s.CriteriaItems).ToList();
		}

		public override void ProcessorRefresh()
		{
			// Rebuilds first, so items added by the rebuild are refreshed too.
			UpdateCriteriaDetails();
			CriteriaItems.ForEach(c => c.ProcessorRefresh());
			base.ProcessorRefresh();
		}

		public override void OnCultureChanged()
		{
			base.OnCultureChanged();
			foreach (var criteriaItem in CriteriaItems)
			{
				criteriaItem.OnCultureChanged();
			}
		}

		protected override void OnDispose()
		{
			// Disposes only the multi-details this view model built, then releases the refresh
			// registrations.
			CriteriaItems.OfType<IMultiCriteriaDetail>().ForEach(multi => multi?.Dispose());
			_refreshTokens.ForEach(c => c?.Dispose());
			_refreshTokens.Clear();
			base.OnDispose();
		}
	}
}
