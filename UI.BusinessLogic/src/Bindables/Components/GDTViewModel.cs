/*
 * Backs a GD&T editor for one or more checks. It keeps the edited checks and the bucket holders
 * they came from, lazily builds one wrapper per editor section, and listens to model change
 * events. Each wrapper reads the check list through a delegate and calls OnRefresh, which asks the
 * facade to refresh this view model. Change events that touch the edited checks or their holders
 * lead to at most one refresh per event payload. Removal of a holder's GD&T bucket closes the
 * editor through ForceClose instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables.Components
{
    public class GDTViewModel : RefreshableVmBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GDTEditorViewModel");
        private readonly IDisposable _thingsChangedEventToken;
        private readonly IFacade _facade;
        /// <summary>
        /// Set once at construction from the dictionary values and used only to match change
        /// notifications against the objects the checks belong to.
        /// </summary>
        private readonly List<IGDTBucket> GdtBucketHolders;
        private GarsaliaThreadSafeList<GDTCheckToy> _checkToys = new GarsaliaThreadSafeList<GDTCheckToy>();
        private FeatureControlFrame _fcf;
        private FeatureOptionsGDTWrapper _featureControl;
        private CheckCompositeGDTWrapper _checkCompositeGDTWrapper;
        private TolAndMaterialModifierGDTWrapper _toleranceAndMaterialModifierGdtWrapper;
        private DimensionGDTWrapper _dimensionControlWrapper;
        private DatumAndMaterialModifierGDTWrapper _datumPrimary;
        private DatumAndMaterialModifierGDTWrapper _datumSecondary;
        private DatumAndMaterialModifierGDTWrapper _datumTertiary;
        private GDTCrossSectionCriteriaToleranceWrapper _crossSectionCriteriaToleranceWrapper;
        /// <summary>
        /// Optional callback. When it is null, a detached holder bucket still ends event
        /// processing, but nothing is closed.
        /// </summary>
        public Action ForceClose { get; }

        public GDTViewModel(IFacade facade, Dictionary<GDTCheckToy, IGDTBucket> checkToysToBucketHolders, Action forceClose = null)
        {
            _facade = facade;
            CheckToys.AddRange(checkToysToBucketHolders.Keys);
            GdtBucketHolders = checkToysToBucketHolders.Values.ToList();
            ForceClose = forceClose;
            // The subscription token is disposed in OnDispose, which ends event delivery to this
            // instance.
            _thingsChangedEventToken = Aggregator.GetEvent<ThingsChangedEvent>().Subscribe(OnThingsChangedEvent);
        }

        /// <summary>
        /// Assigning a new list requests a refresh. The in-place Remove and Add used when swapping
        /// a check bypass this setter, so that path requests its own refresh.
        /// </summary>
        public GarsaliaThreadSafeList<GDTCheckToy> CheckToys
        {
            get => _checkToys;
            set
            {
                _checkToys = value;
                _facade.RequestRefresh(this);
            }
        }

        /// <summary>
        /// Null when no checks are selected.
        /// </summary>
        public GDTCheckToy CheckToy => CheckToys.FirstOrDefault();

        /// <summary>
        /// Rebuilt lazily after each ProcessorRefresh clears the cached frame.
        /// </summary>
        public FeatureControlFrame FCF => _fcf ?? (_fcf = FeatureControlFrame.CreateFeatureControlFrame(this));

        [Refreshable]
        public FeatureOptionsGDTWrapper FeatureControl =>
            _featureControl ?? (_featureControl = new FeatureOptionsGDTWrapper(() => CheckToys)
            {
                SelectionChangedAction = item =>
                {
                    // Choosing the check that is already first does nothing. Otherwise a copy of
                    // the chosen item's check replaces the current one.
                    if (item.CheckToy == CheckToys.First())
                    {
                        return;
                    }

                    var newGdtCheck = item.CheckToy.MakeCopy();
                    new SwapOutCheckToyCommand(_facade, CheckToys, newGdtCheck)
                    {
                        // Runs when the command installs the new check. A geometry construction
                        // holder first gives the new check a default zone type from its behavior.
                        // Then the old check is swapped out of the list in place and a refresh is
                        // requested.
                        NewCheckToySet = context =>
                        {
                            var newCheck = context.NewCheck;
                            var oldCheck = context.OriginalCheck;
                            if (newCheck.GetFirstGDTBucketHolder() is GeometryConstruction construct)
                            {
                                AddGDTCheckCommand.SetDefaultZoneTypeBasedOnBehavior(newCheck, construct.Behavior);
                            }
                            CheckToys.Remove(oldCheck);
                            CheckToys.Add(newCheck);
                            _facade.RequestRefresh(this);
                        }
                    }.Run();
                }
            });

        /// <summary>
        /// The sub-wrappers receive a delegate rather than the list, so they also see a replacement
        /// list assigned through the setter.
        /// </summary>
        [Refreshable]
        public DimensionGDTWrapper DimensionControlWrapper =>
            _dimensionControlWrapper ?? (_dimensionControlWrapper = new DimensionGDTWrapper(_facade, () => CheckToys, OnRefresh));

        [Refreshable]
        public TolAndMaterialModifierGDTWrapper ToleranceAndMaterialModifierGdtWrapper =>
            _toleranceAndMaterialModifierGdtWrapper ?? (_toleranceAndMaterialModifierGdtWrapper = new TolAndMaterialModifierGDTWrapper(_facade, () => CheckToys, OnRefresh));

        [Refreshable]
        public CheckCompositeGDTWrapper CheckCompositeGDTWrapper =>
            _checkCompositeGDTWrapper ?? (_checkCompositeGDTWrapper = new CheckCompositeGDTWrapper(_facade, () => CheckToys, OnRefresh));

        [Refreshable]
        public DatumAndMaterialModifierGDTWrapper DatumPrimary =>
            _datumPrimary ?? (_datumPrimary = new DatumAndMaterialModifierGDTWrapper(_facade, () => CheckToys, GDTDatumOrder.Primary, OnRefresh));

        [Refreshable]
        public DatumAndMaterialModifierGDTWrapper DatumSecondary =>
            _datumSecondary ?? (_datumSecondary = new DatumAndMaterialModifierGDTWrapper(_facade, () => CheckToys, GDTDatumOrder.Secondary, OnRefresh));

        [Refreshable]
        public DatumAndMaterialModifierGDTWrapper DatumTertiary =>
            _datumTertiary ?? (_datumTertiary = new DatumAndMaterialModifierGDTWrapper(_facade, () => CheckToys, GDTDatumOrder.Tertiary, OnRefresh));

        [Refreshable]
        public GDTCrossSectionCriteriaToleranceWrapper CrossSectionCriteriaToleranceWrapper =>
            _crossSectionCriteriaToleranceWrapper ?? (_crossSectionCriteriaToleranceWrapper = new GDTCrossSectionCriteriaToleranceWrapper(_facade, () => CheckToys, OnRefresh));

        /// <summary>
        /// False when no checks are selected, because Any must hold before All is tested.
        /// </summary>
        public bool CanCheckUseDatum => CheckToys.Any() && CheckToys.All(GetCanCheckUseDatum);

        public bool ShowCheckControlTemplate => CheckToys.Count == 1;

        private void OnRefresh()
        {
            _facade.RequestRefresh(this);
        }

        /// <summary>
        /// Form checks (straightness, flatness, circularity, cylindricity) and dimension checks
        /// take no datum. Any other type, and also null, returns true.
        /// </summary>
        public static bool GetCanCheckUseDatum(GDTCheckToy checkToy)
        {
            return !(checkToy is GDTCheckStraightnessToy
                     || checkToy is GDTCheckFlatnessToy
                     || checkToy is GDTCheckCircularityToy
                     || checkToy is GDTCheckCylindricityToy
                     || checkToy is GDTCheckDimensionToy);
        }

        protected override void OnDispose()
        {
            _thingsChangedEventToken.Dispose();
            base.OnDispose();
        }

        public override void ProcessorRefresh()
        {
            // The cached frame is cleared first, so the FCF notification below leads to a freshly
            // built frame.
            _fcf = null;
            base.ProcessorRefresh();
            // These computed properties are announced explicitly after the base refresh.
            RaisePropertyChanged(nameof(CheckToys));
            RaisePropertyChanged(nameof(CheckToy));
            RaisePropertyChanged(nameof(ShowCheckControlTemplate));
            RaisePropertyChanged(nameof(CanCheckUseDatum));
            RaisePropertyChanged(nameof(FCF));
        }

        protected void OnThingsChangedEvent(ThingsChangedPayload payload)
        {
            if (CheckToys == null)
            {
                return;
            }

            // Matches are only collected in this flag, so a payload with many relevant
            // notifications still produces a single refresh request.
            var needsToRefresh = false;
            foreach (var bcn in payload.Notifications)
            {
                if (bcn is BuildingComputationsFinished compFinished)
                {
                    foreach (var t in compFinished.thingsThatComputed)
                    {
                        // A finished computation matters if any computed toy has a GD&T bucket
                        // somewhere on its path to the root.
                        if (t is Toy toy && toy.GetFirstTypeInPathsToRoot<GeometryConstructionGDTBucket>() != null)
                        {
                            needsToRefresh = true;
                        }
                    }
                }
                else
                {
                    switch (bcn)
                    {
                        case BuildingOnThingChangedCalled onThingChanged when onThingChanged.thingInOnThingChanged is Toy toy:
                            try
                            {
                                // Matches a holder itself, a holder's bucket, or one of the edited
                                // checks. An exception is logged and breaks into an attached
                                // debugger, and the loop then continues with the next
                                // notification.
                                if (GdtBucketHolders.Any(holder => holder == toy || holder?.GetGDTBucket() == toy) ||
                                    CheckToys.Contains(toy))
                                {
                                    needsToRefresh = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error($"error: {ex}");
                                if (Debugger.IsAttached) Debugger.Break();
                            }

                            break;
                        case BuildingToyDetachedFromCubby detachedFromCubby when detachedFromCubby.detachedToy is GeometryConstructionGDTBucket:
                        {
                            // The detached bucket's parent may be a holder toy itself or a cubby
                            // whose data is a holder. Either case closes the editor and returns at
                            // once, skipping any pending refresh.
                            if (detachedFromCubby.parentOfCubby is Toy parentToy && GdtBucketHolders.Any(holder => holder == parentToy))
                            {
                                ForceClose?.Invoke();
                                return;
                            }

                            if (detachedFromCubby.parentOfCubby is Cubby parentCubby && GdtBucketHolders.Any(holder => (object)holder == parentCubby.Data))
                            {
                                ForceClose?.Invoke();
                                return;
                            }

                            break;
                        }
                    }
                }
            }
            if (needsToRefresh)
            {
                _facade.RequestRefresh(this);
            }
        }
    }
}
