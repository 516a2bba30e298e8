/*
 * Keeps a list of criteria-detail view models in step with a host's toleranced criteria set, and
 * reports whether every active criterion is within tolerance. The set is fetched in the working
 * frame and cached until ProcessorRefresh clears it. A refresh then rebuilds the list in one pass:
 * it removes details that no longer match, updates matched ones, creates missing ones by criteria
 * type, and reorders the list with active items first. The cache and the rebuild share one lock.
 * After each refresh the tolerance state is compared with the last one, and a change is reported
 * to the workspace for geometry constructions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Settings;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.ViewModels.Criteria
{
    public class CriteriaSetViewModel : RefreshableVmBase, ICriteriaSetViewModel
    {
        private GARSALIA.Data.Metrology.TolerancedCriteriaSet _critSet;
        private ICriteria _critHost;
        private SafeObservableCollection<ICriteriaDetail> _criteriaItems;
        /// <summary>
        /// Null until the first refresh, so the first ProcessorRefresh always counts as a change in
        /// tolerance state.
        /// </summary>
        private bool? _lastInToleranceState;
        private IFacade Facade { get; set; }

        #region Construction and Finalization
        /// <summary>
        /// Guards the cached set and the rebuild of the item list; ProcessorRefresh holds it while
        /// UpdateCriteriaIfNeeded and CriteriaSet take it again, which works because Monitor locks
        /// are reentrant.
        /// </summary>
        private readonly object itemLocker = new object();
        public CriteriaSetViewModel(ICriteria critHost, IFacade facade)
        {
            _critHost = critHost;
            Facade = facade;
            // Builds the list at construction, so CriteriaItems is non-null from then on.
            UpdateCriteriaIfNeeded();
        }
        #endregion

        public ICriteria CriteriaHost => _critHost;

        public TolerancedCriteriaSet CriteriaSet
        {
            get
            {
                lock (itemLocker)
                {
                    if (_critSet == null)
                    {
                        // If Facade or Building is null, a null frame is passed to the criteria
                        // source.
                        _critSet = _critHost.CriteriaSource.GetTolerancedCriteriaSetInFrame(Facade?.Building?.Converter.WorkingFrameRef);
                    }
                    return _critSet;
                }
            }
        }

        public SelectableValue<FilterCriteriaItems> FilterBy
        {
            get { return null;}
        }

        /// <summary>
        /// Not cached: each call asks the source for a fresh set in the given frame.
        /// </summary>
        public TolerancedCriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            lock (itemLocker)
            {
                return _critHost.CriteriaSource.GetTolerancedCriteriaSetInFrame(frameOfReference);
            }
        }

        public IList<ICriteriaDetail> CriteriaItems
        {
            get
            {
                return _criteriaItems;
            }
        }

        public bool ShowItemColumn
        {
            get { return false; }
        }

        public List<ICriteriaDetail> ReportedCriteriaItems
        {
            get
            {
                // Drops null, inactive and hidden-tag items; yields null if CriteriaItems is null.
                var toHide = _critHost.CriteriaTypesToHide();
                return CriteriaItems?.Where(c => c != null && c.Active && 
                !toHide.Contains(c.Tag)).ToList();
            }
        }

        /// <summary>
        /// Null list or no failing active item gives true. GDT details are judged only by
        /// DidPass.BuildingValue; any other detail whose EvaluateTolerance returns false is skipped
        /// as passing, otherwise it fails unless AmountOut is zero within 1e-14, e.g. 2e-15 passes
        /// and 0.001 fails.
        /// </summary>
        public bool InTolerance()
        {
            var crit = CriteriaItems?.ToList();
            if (crit == null)
            {
                return true;
            }
            foreach (var markage in crit)
            {
                if (!markage.Active)
                {
                    continue;
                }
                var criteriaDetailGdt = markage as CriteriaDetailGDT;
                if (criteriaDetailGdt != null)
                {
                    if (criteriaDetailGdt.DidPass.BuildingValue)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                var toleranced = markage.Criteria;
                if (!toleranced.EvaluateTolerance())
                {
                    continue;
                }
                const double tolerance = 1e-14;
                if (toleranced.ToleranceResult.AmountOut.IsZeroWithinTolerance(tolerance))
                {
                    continue;
                }
                return false;
            }
            return true;
        }
        
        private void UpdateCriteriaIfNeeded()
        {
            if (_criteriaItems == null)
            {
                _criteriaItems = new SafeObservableCollection<ICriteriaDetail>() { NeverOnUiThread = false };
            }
            lock (itemLocker)
            {
                // UI-thread change events stay off for the whole rebuild and are turned back on at
                // the end.
                _criteriaItems.ShutOffCollectionChangedEventsOnUiThread = true;
                var toHide = _critHost.CriteriaTypesToHide();
                // Hidden tags are left out; a null set or list becomes empty, so every existing
                // detail is removed and disposed below.
                var criteriaSetCriteriaList = CriteriaSet?.CriteriaList?.Where(item => !toHide.Contains(item.Tag)).ToList() ?? new List<TolerancedCriteriaDouble>();
                foreach (var crit in _criteriaItems.ToList())
                {
                    // Matching passes each criteria with its index in the filtered list.
                    if (!criteriaSetCriteriaList.Any(c => crit.DoesThisWrappedItemMatchThisCriteria(c, criteriaSetCriteriaList.IndexOf(c)))) //criteriaSetList wont ever be null because we use null propagation.
                    {
                        _criteriaItems.Remove(crit);
                        crit.Dispose();
                    }
                }

                // Appends when the index is past the end, e.g. two items left after removals and
                // index 5 means Add.
                void Insert(ICriteriaDetail newCriteriaDetail, int index)
                {
                    if (index < _criteriaItems.Count)
                    {
                        _criteriaItems.Insert(index, newCriteriaDetail);
                    }
                    else
                    {
                        _criteriaItems.Add(newCriteriaDetail);
                    }
                }

                for (int index = 0; index < criteriaSetCriteriaList.Count; index++)
                {
                    var crit = criteriaSetCriteriaList[index];
                    var criteriaDetailView = _criteriaItems.FirstOrDefault(i => i.DoesThisWrappedItemMatchThisCriteria(crit, index)); //This works to update an existing criteria when it is moved up and down in the set. 
                    if (criteriaDetailView != null)
                    {
                        // A matched detail is kept and given the new criteria object and position
                        // instead of being recreated.
                        criteriaDetailView.Criteria = crit;
                        criteriaDetailView.CurrentIndex = index;
                    }
                    else
                    {
                        // GDT is checked first on the wrapped criteria; otherwise Length or Angle
                        // by the set item's type, and any other type gets no detail.
                        if (crit.Criteria is CriteriaGDT)
                        {
                            Insert(new CriteriaDetailGDT(crit, _critHost.CriteriaSource, Facade, _critHost, index) { Active = IsCriteriaDetailActive(crit) }, index);
                        }
                        else if (crit is TolerancedCriteriaLength)
                        {
                            Insert(new CriteriaDetailLength(crit, _critHost.CriteriaSource, Facade, _critHost, index) { Active = IsCriteriaDetailActive(crit) }, index);
                        }
                        else if (crit is TolerancedCriteriaAngle)
                        {
                            Insert(new CriteriaDetailAngle(crit, _critHost.CriteriaSource, Facade, _critHost, index) { Active = IsCriteriaDetailActive(crit) }, index);
                        }
                    }
                }

                //Update showing all items and then reordering
                foreach (var item in _criteriaItems)
                {
                    // Recomputed for matched items too, so changed settings reach existing
                    // details.
                    item.Active = IsCriteriaDetailActive(item.Criteria);
                    
                }
                // Orders details like the filtered set using the same matching, then a stable sort
                // puts active before inactive: set A(inactive), B, C gives B, C, A.
                var ordered = _criteriaItems.ToList().ReorderCollectionAToMatchOrderCollectionB(criteriaSetCriteriaList, aItem =>
                {
                    for (int index = 0; index < criteriaSetCriteriaList.Count; index++)
                    {
                        var item = criteriaSetCriteriaList[index];
                        if (aItem.DoesThisWrappedItemMatchThisCriteria(item,index))
                        {
                            return item;
                        }
                    }
                    return null;
                }).OrderByDescending(c => c.Active).ToList();
                // Applies the new order through moves on the existing collection.
                _criteriaItems.ReorderSafeObservableUsingMoveMethod(ordered);

                _criteriaItems.ShutOffCollectionChangedEventsOnUiThread = false;
            }

        }

        /// <summary>
        /// A known tag returns its stored flag. An unknown tag is active only if the settings are
        /// empty, and that result is stored: with empty settings tag X becomes true, then a new tag
        /// Y becomes false.
        /// </summary>
        private bool IsCriteriaDetailActive(TolerancedCriteriaDouble crit)
        {
            lock (_critHost.ActiveCriteriaSettings)
            {
                if (_critHost.ActiveCriteriaSettings.ContainsKey(crit.Tag))
                {
                    return _critHost.ActiveCriteriaSettings[crit.Tag];
                }
                var ret = !_critHost.ActiveCriteriaSettings.Any();
                _critHost.ActiveCriteriaSettings.Add(crit.Tag, ret);
                return ret;
            }
        }

        /// <summary>
        /// Clears the cached set and rebuilds under the lock, refreshes each item outside it,
        /// raises change notices, then compares tolerance state.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            lock (itemLocker)
            {
                _critSet = null;
                UpdateCriteriaIfNeeded();
            }

            _criteriaItems.ForEach(item => item.ProcessorRefresh());
            RaisePropertyChanged(nameof(CriteriaItems));
            RaisePropertyChanged(nameof(ReportedCriteriaItems));
            var inTolerance = InTolerance();
            var curTolValue = _lastInToleranceState;
            if (inTolerance != curTolValue)
            {
                _lastInToleranceState = inTolerance;
                // Only geometry constructions are reported to the workspace.
                var geo = CriteriaHost.GetToy() as GeometryConstruction;
                if (geo != null)
                {
                    ((UI.BusinessLogic.Facade.Facade)Facade).FennoVanWorkspace.ConstructionToleranceChanged(geo);
                }
            }
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            foreach (var crit in CriteriaItems)
            {
                crit.OnCultureChanged();
            }
            // Items take the new culture first, then a full refresh rebuilds and re-notifies.
            ProcessorRefresh();
        }

        /// <summary>
        /// Maps every criteria type whose name starts with "GDT", ignoring case, to true; other
        /// types are absent.
        /// </summary>
        public static GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> GlobalDefaultCriteria()
        {
            var ret = new GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool>();
            var types = Enum.GetValues(typeof(GARSALIA.Data.Metrology.Criteria.Type));
            foreach (GARSALIA.Data.Metrology.Criteria.Type item in types)
            {
                if (item.ToString().StartsWith("GDT", StringComparison.InvariantCultureIgnoreCase))
                {
                    ret.Add(item, true);
                }
            }

            return ret;
        }

        protected override void OnDispose()
        {
            // Items are disposed before the base, skipping null entries.
            CriteriaItems.ForEach(c => c?.Dispose());
            base.OnDispose();
        }
    }
}
