/*
 * Presents a comparison toy to a property UI that is built from attributes, and turns the user's
 * edits into commands on the toy or its settings. Each display value or bindable is created on
 * first read and cached in a field. Its DataSource lambda reads Toy.Settings live, and its
 * OnUserChanged lambda builds a SetPropertyOrFieldCommand from the value being built. Visibility
 * of output-specific containers and values follows Settings.DesiredOutput, which is checked each
 * time it is asked for. Only the tolerance bindable and the vector group settings are serialized.
 * Restore re-links the tolerance bindable after loading, and ProcessorRefresh pushes refreshes to
 * this view model and to the output toy's view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using GARSALIA.Core;
using Group = UI.BusinessLogic.Mapping.Group;
using IPromptStep = UI.Interfaces.Prompting.IPromptStep;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class ComparisonToyViewModel :
        ToyViewModel<GARSALIA.Data.Metrology.ComparisonToy>,
        UI.Interfaces.Data.IProvideColorizationSettingsViewModel,
        IHaveLinearToleranceValue,
        IVectorGroupSettingsProvider
    {
        /// <summary>
        /// Deserialization constructor; it reads back only the two fields stored by GetObjectData,
        /// under the same keys. Every other cached member stays null until its getter first runs.
        /// </summary>
        protected ComparisonToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The restored bindable is not connected to the facade or output toy here; Restore
            // later passes it Facade, this and a lookup for the output toy's view model.
            info.GetValue(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
            info.GetValue(VectorSettingsBindableKey, out _vectorGroupSettings);
        }

        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys must match the ones read in the deserialization constructor, or the values
            // cannot be read back.
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);
            info.AddValue(VectorSettingsBindableKey, _vectorGroupSettings);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Runs the base restore first, then hands the tolerance bindable a lambda, so the output
        /// toy's view model is resolved when it is needed rather than now. If no bindable was
        /// deserialized, the null-conditional skips the call, and the ToleranceSettingsBindable
        /// getter creates one later.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            _toleranceSettingsBindable?.Restore(Facade, this, () => Toy.GetOutputToy()?.GetViewModel() as IColorizedToyVm);
        }

        /// <summary>
        /// Constructor for a new toy, which starts out visible; a deserialized instance takes its
        /// visibility through the base serialization constructor instead.
        /// </summary>
        public ComparisonToyViewModel(GARSALIA.Data.Metrology.ComparisonToy toy, IFacade facade)
            : base(toy, facade)
        {
            _visibilityState = UI.Interfaces.Data.VisibilityState.Visible;
        }
        
        public override string IconResource => "ComparisonIcon";

        /// <summary>
        /// The Order values place the summary group (75) ahead of the colorization and
        /// output-settings groups, which all use 250.
        /// </summary>
        [Container(Group.Summary, Group.None, MappingConstants.DefaultPriority, Order = 75)]
        public ContainerDetail SummaryContainer => _summaryContainer ?? (_summaryContainer = new ContainerDetail {IsExpanded = true});
        
        [Container(Group.Colorization, Group.None, MappingConstants.DefaultPriority, Order = 250)]
        public ContainerDetail ColorizationContainer => _colorizationContainer ?? (_colorizationContainer = new ContainerDetail {IsExpanded = true});

        /// <summary>
        /// IsVisible is a lambda, so changing DesiredOutput shows or hides this container without
        /// recreating it. The cloud and mesh containers below compare against different modes, so
        /// at most one of the three is visible at a time.
        /// </summary>
        [Container(Group.VectorSettings, Group.None, MappingConstants.DefaultPriority, Order = 250)]
        public ContainerDetail VectorSettingsContainer =>
            _vectorSettingsContainer ?? (_vectorSettingsContainer = _vectorSettingsContainer = new ContainerDetail { IsExpanded = true,
                IsVisible = () => Toy.Settings.DesiredOutput == GARSALIA.Data.Metrology.ComparisonSettings.OutputMode.VectorGroup});

        [Container(Group.CloudSettings, Group.None, MappingConstants.DefaultPriority, Order = 250)]
        public ContainerDetail CloudSettingsContainer =>
            _cloudSettingsContainer ?? (_cloudSettingsContainer = _cloudSettingsContainer = new ContainerDetail { IsExpanded = true,
                IsVisible = () => Toy.Settings.DesiredOutput == GARSALIA.Data.Metrology.ComparisonSettings.OutputMode.Cloud});

        [Container(Group.MeshSettings, Group.None, MappingConstants.DefaultPriority, Order = 250)]
        public ContainerDetail MeshSettingsContainer =>
            _meshSettingsContainer ?? (_meshSettingsContainer = _meshSettingsContainer = new ContainerDetail { IsExpanded = true,
                IsVisible = () => Toy.Settings.DesiredOutput == GARSALIA.Data.Metrology.ComparisonSettings.OutputMode.Mesh});

        /// <summary>
        /// Created only when none was deserialized; the same instance is what GetObjectData writes
        /// out under VectorSettingsBindableKey.
        /// </summary>
        public IVectorGroupSettings VectorGroupSettings => _vectorGroupSettings ?? (_vectorGroupSettings = _vectorGroupSettings = new VectorGroupSettings());

        [Drillable(Group.VectorSettings)]
        [Composite(CompositeGroup.VectorGroup, null, MappingConstants.DefaultPriority, true)]
        public IVectorGroupBindable VectorGroupBindable => _vectorGroupBindable ?? (_vectorGroupBindable = _vectorGroupBindable = new VectorGroupBindable(Facade, this));
        
        /// <summary>
        /// Not cached: each read looks up the output toy again, and the result is null when there
        /// is no output toy or its view model is not a CloudToyViewModel.
        /// </summary>
        [Property(Group.CloudSettings, PreferedTemplate = "ComparisonCloudSettingsTemplate")]
        public CloudToyViewModel CloudToyVm => Toy.GetOutputToy()?.GetViewModel(Facade) as CloudToyViewModel;

        /// <summary>
        /// Frozen is shown as the inverse of ActivelyComputed, and the command writes the inverse
        /// back onto Toy itself, not Toy.Settings. For example, checking Frozen makes BuildingValue
        /// true, so ActivelyComputed is set to false.
        /// </summary>
        [Property(Group.None, order: 15, template: "BoolEntryLabelLeft")]
        public BoolValue IsFrozenDisplayProperty => _isFrozen ?? (_isFrozen = new BoolValue(() => Strings.Frozen)
        {
            DataSource = () => !Toy.ActivelyComputed,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, nameof(GARSALIA.Data.Framework.IFreezable.ActivelyComputed), !_isFrozen.BuildingValue, Toy)
        });

        /// <summary>
        /// Shown only in Mesh output mode. As in the values below, OnUserChanged reads
        /// BuildingValue from the backing field, which is already assigned by the time a user edit
        /// triggers the lambda.
        /// </summary>
        [Property(Group.None, order: 40, template: "TextEntryLabelLeft")]
        public LengthValue MeshMaxEdgeLength => _meshMaxEdgeLength ?? (_meshMaxEdgeLength = new LengthValue(() => Facade,
                                                () => Strings.Color_Mesh_Max_Edge)
        {
            DataSource = () => Toy.Settings.MeshMaxEdgeLength,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings,
                                                nameof(GARSALIA.Data.Metrology.ComparisonSettings.MeshMaxEdgeLength),
                                                _meshMaxEdgeLength.BuildingValue, Toy),
            VisibilityCheck = () => Toy.Settings.DesiredOutput == GARSALIA.Data.Metrology.ComparisonSettings.OutputMode.Mesh
        });

        [Property(Group.None, order: 50, template: "TextEntryLabelLeft")]
        public IntValue MaxPointCount => _maxPointCount ?? (_maxPointCount = new IntValue(() => Facade, () => Strings.Max_Point_Count)
        {
            DataSource = () => Toy.Settings.MaxPointCount,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings, nameof(GARSALIA.Data.Metrology.ComparisonSettings.MaxPointCount), _maxPointCount.BuildingValue, Toy)
        });

        /// <summary>
        /// Visible only in VectorGroup mode, and MinValue keeps user entries at 0 or above.
        /// </summary>
        [Property(Group.None, order: 55, template: "TextEntryLabelLeft")]
        public IntValue MaxVectorCount => _maxVectorCount ?? (_maxVectorCount = new IntValue(() => Facade, () => Strings.MaxVectorCount)
        {
            DataSource = () => Toy.Settings.MaxVectorCount,
            VisibilityCheck = () => Toy.Settings.DesiredOutput == GARSALIA.Data.Metrology.ComparisonSettings.OutputMode.VectorGroup,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings, nameof(GARSALIA.Data.Metrology.ComparisonSettings.MaxVectorCount), _maxVectorCount.BuildingValue, Toy),
            MinValue = 0
        });

        [Property(Group.None, order: 60, template: "BoolEntryLabelLeft")]
        public BoolValue IgnoreEdgeProjections => _ignoreEdgeProjections ?? (_ignoreEdgeProjections = new BoolValue(() => Strings.Ignore_Edge_Projections)
        {
            DataSource = () => Toy.Settings.IgnoreEdgeProjections,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings,
                                            nameof(GARSALIA.Data.Metrology.ComparisonSettings.IgnoreEdgeProjections),
                                            _ignoreEdgeProjections.BuildingValue, Toy)
        });

        [Property(Group.None, order: 65, template: "BoolEntryLabelLeft")]
        public BoolValue RejectOutliers => _rejectOutliers ?? (_rejectOutliers = new BoolValue(() => Strings.Reject_Outliers)
        {
            DataSource = () => Toy.Settings.RejectOutliers,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings,
                                                nameof(GARSALIA.Data.Metrology.ComparisonSettings.RejectOutliers),
                                                _rejectOutliers.BuildingValue, Toy)
        });

        /// <summary>
        /// Stays visible but is disabled while RejectOutliers is false; the settings field it edits
        /// is named OutlierRejectionTolerance.
        /// </summary>
        [Property(Group.None, order: 70, template: "TextEntryLabelLeft")]
        public LengthValue OutlierRejectionThreshold => _outlierRejectionThreshold ?? (_outlierRejectionThreshold = new LengthValue(() => Facade, () => Strings.OutlierThreshold)
        {
            DataSource = () => Toy.Settings.OutlierRejectionTolerance,
            EnabledCheck = () => Toy.Settings.RejectOutliers,
            OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.Settings,
                                                     nameof(GARSALIA.Data.Metrology.ComparisonSettings.OutlierRejectionTolerance),
                                                     _outlierRejectionThreshold.BuildingValue, Toy)
        });

        /// <summary>
        /// Either the deserialized instance or one created on first read. The output toy's view
        /// model is again looked up lazily, so it can change after creation.
        /// </summary>
        [Refreshable]
        public IToleranceSettingsBindable ToleranceSettingsBindable => _toleranceSettingsBindable ?? (_toleranceSettingsBindable = new ToleranceSettingsBindable(Facade, this, () => Toy.GetOutputToy()?.GetViewModel(Facade) as IColorizedToyVm));

        IToleranceSettingsBindable _toleranceSettingsBindable;
        /// <summary>
        /// Returns the settings' own tolerance object, which Statistics and SetToleranceDouble also
        /// use.
        /// </summary>
        public GARSALIA.Core.ToleranceDouble GetToleranceDouble => Toy.Settings.Tolerance;

        /// <summary>
        /// Updates the existing Tolerance object through its Set method instead of assigning a new
        /// object to Settings, so holders of the instance returned by GetToleranceDouble keep
        /// pointing at the current one.
        /// </summary>
        public void SetToleranceDouble(GARSALIA.Core.ToleranceDouble newTolerance)
        {
            Toy.Settings.Tolerance.Set(newTolerance);
        }

        /// <summary>
        /// Colorization is delegated to the tolerance bindable, so both share one colorizer.
        /// </summary>
        [Property(Group.Colorization, PreferedTemplate = "ColorizerTemplate")]
        public IColorizerBindable ColorizerBindable => ToleranceSettingsBindable?.ColorizerBindable;
        
        /// <summary>
        /// Wraps a sequence holding just this toy, since the bindable takes a collection of toys.
        /// </summary>
        [Drillable]
        public ComparisonSettingsBindable ComparisonSettings => _comparisonSettings ?? (_comparisonSettings = new ComparisonSettingsBindable(Facade, Toy.Yield()));

        [Composite(CompositeGroup.ComparisonSummary)]
        [Drillable(Group.Summary)]
        public EditLinearToleranceBindable EditMaxTolerance => _editTolerance ?? (_editTolerance = new EditLinearToleranceBindable(Facade, EditToleranceHelper.GetLinearToleranceHelper(this)));

        /// <summary>
        /// The statistics factory rebuilds StatisticsDouble from the toy's current residuals on
        /// each call. The out-of-tolerance predicate reads GetToleranceDouble at call time, so
        /// tolerance edits affect the classification without recreating the bindable.
        /// </summary>
        [Composite(CompositeGroup.ComparisonSummary)]
        [Drillable(Group.Summary)]
        public StatisticsBindable Statistics => _statistics ?? (_statistics = new StatisticsBindable(Facade, () => new GARSALIA.Core.StatisticsDouble(Toy.GetEResiduals(null)), val => GetToleranceDouble.IsOutsideTolerance(val)));

        UI.BusinessLogic.Bindables.StatisticsBindable _statistics;

        /// <summary>
        /// Not cached; ProcessorRefresh raises a change notification for it so bindings re-read the
        /// toy's current colored mesh.
        /// </summary>
        [Refreshable]
        public MeshToyViewModel MeshToyVm => Toy.GetColoredMesh()?.GetViewModel() as MeshToyViewModel;

        /// <summary>
        /// The reference inputs take a list of prompt steps, while ActualInputs below passes a
        /// single step. Both share order 30 and are not intersectable across multiple selections.
        /// </summary>
        [Property(Group.None, order: 30, intersectable: false, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper ReferenceInputs =>
            _referenceInputs ??
            (_referenceInputs =
                new PromptInputsWrapper(Facade, Toy.GetReferenceBucket().YieldList(), new List<IPromptStep>{new AddComparisonReferenceInputsStep(() => Toy)}, () => Strings.References,
                    () => Strings.Pick_Comparison_References));

        [Property(Group.None, order: 30, intersectable: false, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper ActualInputs =>
            _actualInputs ??
            (_actualInputs = new PromptInputsWrapper(Facade, Toy.GetInputBucket().YieldList(),
                new AddComparisonActualInputsStep(() => Toy), () => Strings.Actuals,
                () => Strings.Pick_Comparison_Actuals));

        [Property(Group.Summary, false, 0, null, CompositeGroup.ComparisonSummary)]
        public ComparisonFitDetailsBindable FitDetailsBindable => _fitDetailsBindable ?? (_fitDetailsBindable = new ComparisonFitDetailsBindable(Facade, Toy, this));

        ComparisonFitDetailsBindable _fitDetailsBindable;

        /// <summary>
        /// A second, separate instance of the same fit details type with FilterWorst set; the two
        /// are cached independently.
        /// </summary>
        [Property(Group.Summary, false, 0, null, CompositeGroup.ComparisonSummary)]
        public ComparisonFitDetailsBindable FitDetailsWorstErrors =>
            _fitDetailsWorstErrors ?? (_fitDetailsWorstErrors = new ComparisonFitDetailsBindable(Facade, Toy, this){FilterWorst = true});

        ComparisonFitDetailsBindable _fitDetailsWorstErrors;

        /// <summary>
        /// These names are stored in serialized data, so renaming them stops previously saved
        /// values from being read.
        /// </summary>
        private const string ToleranceSettingsBindableKey = "ToleranceSettingsBindable";
        private const string VectorSettingsBindableKey = "VectorSettings";

        private BoolValue _isFrozen;
        VectorGroupSettings _vectorGroupSettings;
        PromptInputsWrapper _actualInputs;
        PromptInputsWrapper _referenceInputs;
        ContainerDetail _summaryContainer;
        ContainerDetail _vectorSettingsContainer;
        ContainerDetail _cloudSettingsContainer;
        ContainerDetail _meshSettingsContainer;
        ComparisonSettingsBindable _comparisonSettings;
        IVectorGroupBindable _vectorGroupBindable;
        ContainerDetail _colorizationContainer;
        private IntValue _maxPointCount;
        private IntValue _maxVectorCount;
        private BoolValue _ignoreEdgeProjections;
        private BoolValue _rejectOutliers;
        private LengthValue _outlierRejectionThreshold;
        private EditLinearToleranceBindable _editTolerance;
        private LengthValue _meshMaxEdgeLength;

        /// <summary>
        /// Refreshes the tolerance bindable before the base refresh, then notifies MeshToyVm,
        /// because that property is recomputed from the toy on each read.
        /// </summary>
        public override void ProcessorRefresh()
        {
            ToleranceSettingsBindable?.ProcessorRefresh();
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(MeshToyVm));
            // The output toy's view model is refreshed separately because it is a different toy.
            // Without an output view model, nothing is requested.
            var outputViewModel = Facade.ViewModelForToy(Toy.GetOutputToy());
            if (outputViewModel != null)
                Facade.RequestRefresh(outputViewModel);
        }
    }
}
