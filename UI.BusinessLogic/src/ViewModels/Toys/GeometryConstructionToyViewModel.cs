/*
 * Drives the property panel for a geometry construction toy. Its attributed container and property
 * members tell the UI mapping which groups and fields to show, and under which parent and order.
 * Most bindables are built lazily on first access and cached in fields. Serialization persists
 * only the active criteria, tolerance settings and vector group settings; Restore reconnects the
 * tolerance bindable afterwards. ProcessorRefresh and OnComputed raise change notifications for
 * computed values and reset the criteria defaults when the toy's behavior changes.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    using Criteria;
    using Behaviors.Settings;
    using Bindables;
    using Commands;
    using DisplayProperties;
    using Helpers;
    using Interfaces;
    using Interfaces.Attributes;
    using Interfaces.Commands.Base;
    using Interfaces.Data;
    using Localization;
    using Mapping;
    using Models.CalloutInformation;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Fitting;
    using GARSALIA.GDT;
    using GARSALIA.Geometry;
    using Settings;
    using Settings.Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class GeometryConstructionToyViewModel : ConstructionToyViewModelBase<GeometryConstruction, IGeometryConstructionBehaviorViewModel, IGeometryBehaviorSettingsViewModel>, ICriteria, IProvideColorizationSettingsViewModel, IHaveLinearToleranceValue, IVectorGroupSettingsProvider
    {
        /// <summary>
        /// Each serialization key must match between the deserialization constructor and
        /// GetObjectData, or the stored value is not found on load.
        /// </summary>
        private const string VectorSettingsBindableKey = "VectorSettings";

        /// <remarks>
        /// Use this to make sure new geom don't get default tolerance settings
        /// </remarks>
        private const string ToleranceSettingsBindableKey = "ToleranceSettingsBindable";

        /// <remarks>
        /// Used to maintain the state of checkbox when copy / paste
        /// </remarks>
        private const string ActiveCriteriaSettingsKey = "ActiveCriteriaSettings";

        /// <summary>
        /// Created by the Criteria getter on first use and disposed in OnDispose.
        /// </summary>
        private CriteriaSetViewModel _criteria;
        private LengthValue _formDisplay;
        private TextValue _datumLabel;
        private FitSummaryBindable _fitSummaryBindable;
        private ConstructionFitDetailsBindable _fitDetailsBindable;
        /// <summary>
        /// A second details instance, kept apart from _fitDetailsBindable so that filtering to the
        /// worst errors does not affect the full details list.
        /// </summary>
        private ConstructionFitDetailsBindable _fitDetailsWorstErrors;
        private ToleranceSettingsBindable _toleranceSettingsBindable;
        private BoolValue _makeVectorGroup;
        private VectorGroupSettings _vectorGroupSettings;
        private VectorGroupBindable _vectorGroupBindable;

        /// <summary>
        /// Top-level "Make Vectors" box under Output; VectorsGroup nests inside it through
        /// Group.MakeVectors.
        /// </summary>
        [Container(Group.MakeVectors, Group.None, MappingConstants.DefaultPriority, Parent = Group.Output, Order = 30)]
        public ContainerDetail MakeVectorsGroup { get; } = new ContainerDetail
        {
            HeaderString = () => Strings.Make_Vectors_,
            PreferedStyle = PreferedStyle.GroupBoxExpanderNoPadding.ToString()
        };

        /// <summary>
        /// Construct a view model of our toy
        /// </summary>
        public GeometryConstructionToyViewModel(GeometryConstruction toy, IFacade facade) : base(toy, facade) {}

        /// <summary>
        /// Reads back the three entries that GetObjectData writes; every other bindable is rebuilt
        /// lazily on next access. The tolerance bindable comes back detached and needs Restore
        /// before use.
        /// </summary>
        protected GeometryConstructionToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(ActiveCriteriaSettingsKey, out _activeCriteriaSettings);
            info.GetValue(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
            info.GetValue(VectorSettingsBindableKey, out _vectorGroupSettings);
        }

        /// <summary>
        /// Writes this class's three entries before the base entries, using the same keys that the
        /// deserialization constructor reads.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ActiveCriteriaSettingsKey, _activeCriteriaSettings);
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);
            info.AddValue(VectorSettingsBindableKey, _vectorGroupSettings);

            base.GetObjectData(info, context);
        }

        public override void Restore()
        {
            // Reattaches the deserialized tolerance bindable to the facade and this view model.
            // The vector group is looked up through a lambda each time it is needed, because it
            // may not exist yet. A null field means nothing was deserialized, and the getter will
            // build a fresh one later.
            _toleranceSettingsBindable?.Restore(Facade, this, () => Toy.GetVectorGroup()?.GetViewModel(Facade) as IColorizedToyVm);

            base.Restore();
        }

        /// <summary>
        /// Group containing the Result Summary
        /// </summary>
        [Container(Group.Geomfit_Summary, Group.Output, 150)]
        public ContainerDetail GeometrySummary { get; private set; }

        /// <summary>
        /// Group containing the Result Details
        /// </summary>
        [Container(Group.Geomfit_Details, Group.Output, 160)]
        public ContainerDetail GeometryDetails { get; private set; }

        /// <summary>
        /// The settings group property
        /// </summary>
        [Container(Group.Geomfit_Settings, Group.None, MappingConstants.DefaultPriority, Order = 80)]
        public ContainerDetail GeometrySettings { get; private set; }

        /// <summary>
        /// Toy output group
        /// </summary>
        [Container(Group.Output, Group.None, MappingConstants.DefaultPriority, Order = 100)]
        public ContainerDetail GeometryGroup { get; private set; }

        /// <summary>
        /// Group containing all input related properties
        /// </summary>
        [Container(Group.Inputs_CloudExtraction, Group.Inputs, MappingConstants.DefaultPriority, Order = 50)]
        public ContainerDetail CloudExtractionGroup { get; private set; }

        /// <summary>
        /// Advanced group
        /// </summary>
        [Container(Group.Inputs_CloudExtraction_Advanced, Group.Inputs_CloudExtraction, MappingConstants.DefaultPriority)]
        public ContainerDetail CloudExtractionAdvancedGroup { get; private set; }

        /// <summary>
        /// Boolean for making a group of vectors for error vectors
        /// </summary>
        [Container(Group.Fit_Errors, Group.MakeVectors, 30)]
        public ContainerDetailWithCheckBox VectorsGroup { get; private set; }

        /// <summary>
        /// The colorization settings group
        /// </summary>
        [Container(Group.Colorization, Group.None, MappingConstants.DefaultPriority, Parent = Group.Fit_Errors, Order = 160)]
        public ContainerDetail ColorizationGroup { get; private set; }

        /// <summary>
        /// Builds the containers before calling the base, so they exist when the base
        /// initialization runs. Each IsVisible lambda is evaluated again on every query, so
        /// visibility follows the current behavior view model.
        /// </summary>
        protected override void CommonInitialization()
        {
            GeometrySummary = new ContainerDetail
            {
                IsExpanded = true,
                IsVisible = () => ConstructionBehaviorViewModel.ShowFitResultsOutputProperties,
            };

            GeometryDetails = new ContainerDetail
            {
                IsExpanded = false,
                IsVisible = () => ConstructionBehaviorViewModel.ShowFitDetails
            };

            GeometrySettings = new ContainerDetail { IsExpanded = true };

            GeometryGroup = new ContainerDetail { IsExpanded = true };

            CloudExtractionGroup = new ContainerDetail
            {
                IsExpanded = true,
                IsVisible = () => IsCloudExtractionGroupVisible,
                PreferedStyle = PreferedStyle.GroupBoxExpander.ToString()
            };

            // Shown only in manual extraction mode: Automatic must be exactly false. Missing
            // settings give null, which does not equal false, so the group stays hidden.
            CloudExtractionAdvancedGroup = new ContainerDetail
            {
                IsExpanded = true,
                IsVisible = () => IsCloudExtractionGroupVisible
                                  && (Toy?.GetConstructionBehaviorSettingsViewModel(Facade)?.CloudExtractionSettings?.Automatic == false),
                PreferedStyle = PreferedStyle.NoExpander.ToString()
            };

            // The header checkbox is bound to MakeVectorGroup. The initial expansion is read from
            // the behavior settings once, here, and does not follow later changes to the setting.
            VectorsGroup = new ContainerDetailWithCheckBox(() => MakeVectorGroup, "NestedYellowLineCheckBoxStyle", true)
            {
                IsExpanded = Toy.Behavior.Settings.MakeVectorGroupForFit,
                DeferredDisplaySource = () => GeometrySettings
            };

            ColorizationGroup = new ContainerDetail { IsExpanded = true };

            base.CommonInitialization();
        }

        /// <summary>
        /// Returns a new list on every call. For the Target construction method it contains only
        /// MaxFitError, and for any other method it is empty.
        /// </summary>
        public List<GARSALIA.Data.Metrology.Criteria.Type> CriteriaTypesToHide()
        {
            List<GARSALIA.Data.Metrology.Criteria.Type> typesToHide = new List<GARSALIA.Data.Metrology.Criteria.Type>();
            if (Toy.Behavior.EvaluatesToMethod(ConstructionMethod.Target))
            {
                typesToHide.Add(GARSALIA.Data.Metrology.Criteria.Type.MaxFitError);
            }

            return typesToHide;
        }

        /// <summary>
        /// Which criteria shown on the UI
        /// </summary>
        public GarsaliaThreadSafeDictionary<GARSALIA.Data.Metrology.Criteria.Type, bool> ActiveCriteriaSettings => _activeCriteriaSettings ??
            (_activeCriteriaSettings = ConstructionBehaviorViewModel?.GetDefaultCriteria());

        /// <summary>
        /// Gets the criteria set that we are currently working on.
        /// </summary>
        public ITolerancedCriteriaSet CriteriaSource => Toy;

        /// <summary>
        /// Creates and returns the view model to bind to for criteria management.
        /// </summary>
        [Refreshable]
        public ICriteriaSetViewModel Criteria => _criteria ?? (_criteria = new CriteriaSetViewModel(this, Facade));

        public bool SupportsGdtChecks => true;

        /// <summary>
        /// Not null-guarded: this throws if ConstructionBehaviorViewModel is null.
        /// </summary>
        public NominalOverrideSet CriteriaNominalOverrides => ConstructionBehaviorViewModel.ConstructionBehavior.CriteriaNominalOverrides;

        /// <summary>
        /// Builds a new button value through the helper on every read instead of caching it.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "ButtonNoLabel", Intersectable = true, Order = 20)]
        public MultiCriteriaButtonValue ShowCriteriaSet => GetShowCriteriaSetButtonValue();

        /// <summary>
        /// Delegates to the criteria view model, which the Criteria getter creates if it doesn't
        /// exist yet.
        /// </summary>
        protected override bool InTolerance()
        {
            return Criteria.InTolerance();
        }

        protected override bool HasTolerance()
        {
            // Returns false both when the tolerance collection is null and when it is empty.
            return Toy.CriteriaTolerances?.Any() ?? false;
        }

        public override ICalloutInformation CalloutInfo
        {
            get
            {
                // CAD feature behaviors get a surface-feature callout, cached in _calloutInfo
                // after the first read; every other behavior uses the base callout.
                if (Toy.Behavior is CADFeatureBehavior)
                {
                    return _calloutInfo ?? (_calloutInfo = new SurfaceFeatureCalloutInformation(Toy));
                }
                return base.CalloutInfo;
            }
        }

        /// <summary>
        /// Collects the view models whose graphics depend on this toy. A top-level call passes no
        /// safety object, so a fresh one is created. A repeat visit within the same walk returns an
        /// empty set, which stops cycles. Extra dependents are added according to the method last
        /// used to construct the toy.
        /// </summary>
        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // Make the RecursionSafety parameter optional in the interface and here so that inheritors don't have to write boilerplate code.
            if (safety == null)
            {
                safety = new RecursionSafety();
            }
            else if (safety.HaveBeenHereBefore(this))
            {
                return new HashSet<IToyViewModel>();
            }

            HashSet<IToyViewModel> hset = base.GraphicItemsIAffect(safety);

            // Any method not listed below returns the base set unchanged.
            ConstructionMethod constructionMethod = Toy.GetActualBehavior().LastConstructionMethod;

            switch (constructionMethod)
            {
                // Fitting to extracted edge points depends on the extraction cloud and on the
                // filter geometry; each one is added only if it has a view model.
                case ConstructionMethod.FitToExtractedEdgePoints:
                    IToyViewModel viewModel = Facade.ViewModelForToy(Toy.GetFeatureExtractionCloud());
                    if (viewModel != null)
                        hset.Add(viewModel);

                    viewModel = Facade.ViewModelForToy(Toy.GetFilterGeometry());
                    if (viewModel != null)
                        hset.Add(viewModel);

                    return hset;

                case ConstructionMethod.FitToCloudVertices:
                    // Adds the view model of every cloud in the input bucket, skipping clouds that
                    // have none.
                    hset.UnionWith(Toy.GetCloudsInInputBucket().Select(cld => Facade.ViewModelForToy(cld)).Where(vm => vm != null));
                    return hset;

                case ConstructionMethod.FitWithDeviationPoints:
                    // A missing input bucket yields null here and returns the base set.
                    List<Toy> childToys = Toy.GetInputBucket()?.GetChildToysAndDrillContainers();

                    if (childToys == null)
                    {
                        return hset;
                    }

                    // Child toys that are themselves point-reducible are added directly.
                    IEnumerable<Toy> ptReds = childToys.Where(t => t is IPointReducible);

                    hset.UnionWith(ptReds.Select(ptRed => Facade.ViewModelForToy(ptRed)).Where(vm => vm != null));

                    // Child constructions whose behavior produces a point-reducible toy contribute
                    // three view models each: nominal, actual and computed nominal. ToList keeps
                    // the three queries below from re-running MakeToy on every enumeration.
                    List<GeometryConstruction> gCons = childToys.OfType<GeometryConstruction>().Where(gc => gc.Behavior.MakeToy() is IPointReducible).ToList();

                    IEnumerable<IToyViewModel> gConVms = gCons.Select(gc => Facade.ViewModelForToy(gc.GetNominal())).Where(vm => vm != null);

                    IEnumerable<IToyViewModel> gConActualVms = gCons.Select(gc => Facade.ViewModelForToy(gc.GetActual())).Where(vm => vm != null);

                    IEnumerable<IToyViewModel> gConComputedNominalVms = gCons.Select(gc => Facade.ViewModelForToy(gc.GetComputedNominal())).Where(vm => vm != null);

                    hset.UnionWith(gConVms);
                    hset.UnionWith(gConActualVms);
                    hset.UnionWith(gConComputedNominalVms);
                    break;
            }

            return hset;
        }

        [Refreshable]
        public LengthValue FormDisplay
        {
            get
            {
                if (_formDisplay == null)
                {
                    // The data source yields null when there is no typed behavior or no last
                    // form-check result. The visibility check then hides the row, because the
                    // displayed value is null.
                    _formDisplay = new LengthValue(() => Facade, () => Strings.Form)
                    {
                        DataSource = () => Toy.TypedBehavior?.GetLastFormCheckResult()?.Value ?? default(double?),
                        VisibilityCheck = () => _formDisplay?.DisplayValue?.Value != null
                    };
                }

                return _formDisplay;
            }
        }

        /// <summary>
        /// Falls back to the enum's default when no form check result exists.
        /// </summary>
        public GDTSimpleFormCheckType FormType => Toy.TypedBehavior?.GetLastFormCheckResult()?.Type ?? default(GDTSimpleFormCheckType);

        public override List<IUserAction> GetMenuItems()
        {
            List<IUserAction> items = base.GetMenuItems();

            // The instrument-pointing action is offered only when the actual behavior produces a
            // point-reducible toy.
            if (Toy.GetActualBehavior().MakeToy() is IPointReducible)
            {
                items.Add(new PointInstrumentAtMeUserAction {Facade = Facade});
            }

            return items;
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority, Intersectable = true, Order = 5, PreferedTemplate = "TextEntryLabelLeft")]
        public ITextValue DatumLabel
        {
            get
            {
                if (_datumLabel == null)
                {
                    // A user edit becomes a SetDatumLabelCommand that carries the text being
                    // typed; SetDatumLabelCommand.ValidDatumLabel vets the text before that. The
                    // row appears only when the behavior reports it can be a datum.
                    _datumLabel = new TextValue(() => Toy.GetFacade(), () => Strings.Datum)
                    {
                        DataSource = GetDatumLabel,
                        OnUserChanged = () => new SetDatumLabelCommand(Facade, Toy, _datumLabel.BuildingValue),
                        ValidChange = SetDatumLabelCommand.ValidDatumLabel,
                        VisibilityCheck = () => Toy.TypedBehavior?.CanBeDatum == true
                    };
                }
                return _datumLabel;
            }
        }

        /// <summary>
        /// Each fit value is checked against the current MaxFitError tolerance, looked up again on
        /// every check. The summary shares the same details instance that FitDetailsBindable
        /// returns.
        /// </summary>
        [Property(Group.Geomfit_Summary, true, MappingConstants.DefaultPriority, Intersectable = false, Order = 5, PreferedTemplate = "GeomConstructionFitSummaryTemplate")]
        public FitSummaryBindable FitSummaryBindable => _fitSummaryBindable ?? (_fitSummaryBindable = new FitSummaryBindable(Facade, () => Toy.LastFitResults, val => GetToleranceDouble.IsOutsideTolerance(val))
        {
            FitDetails = FitDetailsBindable
        });

        [Refreshable]
        public ConstructionFitDetailsBindable FitDetailsBindable => _fitDetailsBindable ?? (_fitDetailsBindable = new ConstructionFitDetailsBindable(Facade, Toy, this));

        /// <summary>
        /// Same construction as FitDetailsBindable, but with FilterWorst set, so that only the
        /// worst errors are listed in the details group.
        /// </summary>
        [Property(Group.Geomfit_Details, false, 10, "FitDetailsTemplate")]
        public ConstructionFitDetailsBindable FitDetailsWorstErrors => _fitDetailsWorstErrors ?? (_fitDetailsWorstErrors = new ConstructionFitDetailsBindable(Facade, Toy, this)
        {
            FilterWorst = true
        });

        [Property(Group.Geomfit_Summary, true, MappingConstants.DefaultPriority, Intersectable = true, Order = 1, PreferedTemplate = "FitSucceededNoResultsMessage") ]
        public IntValue ShowFitSucceededNoResults => FitSummaryBindable?.Count;

        /// <summary>
        /// Built the same way Restore rebuilds the deserialized instance, with a lazy lookup of the
        /// vector group's colorized view model.
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable => _toleranceSettingsBindable ?? (_toleranceSettingsBindable = new ToleranceSettingsBindable(Facade, this, () => (Toy.GetVectorGroup())?.GetViewModel(Facade) as IColorizedToyVm));

        /// <summary>
        /// Requires both that extraction settings exist and that the behavior view model explicitly
        /// asks to show them.
        /// </summary>
        private bool IsCloudExtractionGroupVisible =>
            Toy?.GetConstructionBehaviorSettingsViewModel(Facade)?.CloudExtractionSettings != null &&
            Toy?.GetConstructionBehaviorViewModel(Facade)?.ShowCloudExtractionSettings == true;

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(FormDisplay));
            RaisePropertyChanged(nameof(DatumLabel));
            RaisePropertyChanged(nameof(ShowFitSucceededNoResults));
            // Reading FitSummaryBindable builds the summary if needed, so this notification always
            // has a target.
            FitSummaryBindable.RaisePropertyChanged("FitResults");
        }

        public override void OnComputed()
        {
            base.OnComputed();
            RaisePropertyChanged(nameof(FormType));
            RaisePropertyChanged(nameof(MeasurementTypeIconResource));

            // If the actual behavior is no longer the one the behavior view model wraps, the
            // active criteria are reset to that view model's defaults. A null view model clears
            // them, and the ActiveCriteriaSettings getter retries later.
            if (Toy.GetActualBehavior() != ConstructionBehaviorViewModel?.ConstructionBehavior)
            {
                _activeCriteriaSettings = ConstructionBehaviorViewModel?.GetDefaultCriteria();
            }

            if (Toy.Behavior is PlaneBehavior)
            {
                // Plane toys affect whether the primary HUD can offer projection-plane proximity,
                // so that capability is recomputed after every compute.
                Facade.InstManager.PrimaryHudModel?.MeasurementController.UpdateProjectionPlaneProximityCapability();
            }
        }

        public override string MeasurementTypeIconResource
        {
            get
            {
                ConstructionBehavior behavior = Toy.GetActualBehavior();
                ConstructionMethod method = behavior.DesiredConstructionMethod;

                // An Auto request shows the method actually used last, when one is recorded as a
                // non-default value. For example, Auto with a last method of FitToCloudVertices
                // (if that is not the enum's default) gives "FitToCloudIcon". Otherwise the Auto
                // icon remains.
                if (method == ConstructionMethod.Auto && behavior.LastConstructionMethod != default(ConstructionMethod))
                {
                    method = behavior.LastConstructionMethod;
                }

                switch (method)
                {
                    case ConstructionMethod.FitWithDeviationPoints:
                    case ConstructionMethod.Target:
                        return "ProbedFeatureIcon";
                    case ConstructionMethod.SinglePointCircle:
                        return "SinglePointCirclesIcon";
                    case ConstructionMethod.FitToExtractedEdgePoints:
                        return "ExtractedFromCloudIcon";
                    case ConstructionMethod.Auto:
                        return "AutomaticConstructionMethodIcon";
                    case ConstructionMethod.FitToCloudVertices:
                        return "FitToCloudIcon";
                    default:
                        // Any method not listed here gets an empty template.
                        return "BlankControlTemplate";
                }
            }
        }

        /// <summary>
        /// Each read fetches the MaxFitError tolerance from the criteria source, creating it with
        /// the application's FeatureFitTolerance as default if it is absent.
        /// </summary>
        public ToleranceDouble GetToleranceDouble => ToleranceHelper.GetOrCreateTolerance(CriteriaSource, GARSALIA.Data.Metrology.Criteria.Type.MaxFitError, ApplicationSettings.Instance.FeatureFitTolerance);

        public void SetToleranceDouble(ToleranceDouble newTolerance)
        {
            if (Toy == null)
            {
                return;
            }

            // Copies the new values into the stored tolerance object, which GetToleranceDouble
            // fetches or creates, rather than replacing that object.
            GetToleranceDouble.Set(newTolerance);
        }

        /// <summary>
        /// Reflects the behavior setting directly; a change issues a command that targets only this
        /// toy.
        /// </summary>
        [Refreshable]
        public BoolValue MakeVectorGroup => _makeVectorGroup ?? (_makeVectorGroup = new BoolValue(() => Strings.Make_Vector_Group)
        {
            DataSource = () => Toy.Behavior.Settings.MakeVectorGroupForFit,
            CommandWhenChanged = val => new SetMakeFitVectorGroupCommand(Facade, Toy.Yield(), val)
        });

        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization )]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;

        /// <summary>
        /// Holds the deserialized settings if there were any, otherwise fresh defaults created on
        /// first read.
        /// </summary>
        public IVectorGroupSettings VectorGroupSettings => _vectorGroupSettings ?? (_vectorGroupSettings = new VectorGroupSettings());

        [Composite(CompositeGroup.VectorGroup, null, 10, true)]
        [Drillable(Group.Fit_Errors)]
        public IVectorGroupBindable VectorGroupBindable => _vectorGroupBindable ?? (_vectorGroupBindable = new VectorGroupBindable(Facade, this));

        protected override void OnDispose()
        {
            // Disposes only what was created; fields left null are skipped.
            _constructionBehavior?.FitDetailsBindable?.Dispose();
            _criteria?.Dispose();
            base.OnDispose();
        }

        private string GetDatumLabel()
        {
            // Yields null when there is no behavior or when its settings are not geometry
            // construction settings.
            return (Toy.Behavior?.Settings as GeometryConstructionBehaviorSettings)?.DatumLabel;
        }
    }
}
