/*
 * Two view models for alignment toys are defined here: one aligns a point cloud to a CAD or mesh
 * reference, the other aligns to a frame. The cloud-to-CAD model builds its bindables and input
 * wrappers the first time each is read and keeps them in fields. CommonInit must run after both
 * the public constructor and Restore so that the colored-cloud container exists. ProcessorRefresh
 * copies the MakeColoredCloud setting into ColoredCloudOpen only when that setting changes. Guide
 * points are collected through a prompt workflow that opens a pane and, when it ends, closes the
 * pane, clears the helper-only alignment flag and reports the toy as changed.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.PopupViews;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.Alignments
{
    /// <summary>
    /// View model for a cloud-to-CAD-or-mesh alignment, exposing its inputs, fit summary, settings
    /// and colorization of the colored cloud.
    /// </summary>
    [Serializable]
    public class CloudToCadAlignmentViewModel : AlignmentToyViewModel, IProvideColorizationSettingsViewModel, IHaveLinearToleranceValue
    {
        /// <summary>
        /// Serialization key for the tolerance settings; the deserialization constructor and
        /// GetObjectData must use the same key.
        /// </summary>
        private const string ToleranceSettingsBindableKey = "ToleranceSettingsBindable";

        private FitSummaryAlignmentBindable _fitSummaryBindable;
        private CloudToCadOrMeshSettingsBindable _cloudToCadOrMeshSettingsBindable;
        private AlignmentFitDetailsBindable _fitDetailsBindable;

        private PromptInputsWrapper _cadInput;
        private PromptInputsWrapper _cloudInput;
        private ActionInputsWrapper _guidePoints;

        /// <summary>
        /// Last MakeColoredCloud display value seen by ProcessorRefresh; it starts as null, so the
        /// first refresh that sees a non-null value always pushes it into ColoredCloudOpen.
        /// </summary>
        private bool? _lastCloudState;
        /// <summary>
        /// Nullable so that "never set" can be told apart from false; the ColoredCloudOpen getter
        /// reads null as false.
        /// </summary>
        private bool? _coloredCloudOpen;
        private IToleranceSettingsBindable _toleranceSettingsBindable;

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.Inputs, UI.BusinessLogic.Mapping.Group.None, 1000, null, false, Order = 10)]
        public ContainerDetail InputsContainer { get; } = new ContainerDetail
        {
            IsExpanded = true
        };

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.FitSettings, UI.BusinessLogic.Mapping.Group.None, 1000, null, false, Order = 30)]
        public ContainerDetail FitSettingsContainer { get; } = new ContainerDetail
        {
            IsExpanded = true
        };

        #region Serialization

        /// <summary>
        /// Of this class's own fields, only the tolerance settings are read back; the other cached
        /// bindables and wrappers are rebuilt lazily on first access, and Restore calls CommonInit.
        /// </summary>
        protected CloudToCadAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(ToleranceSettingsBindableKey, out _toleranceSettingsBindable);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The tolerance settings are written before the base data, under the same key the
            // deserialization constructor reads.
            info.AddValue(ToleranceSettingsBindableKey, _toleranceSettingsBindable);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// The base restore runs first, then the tolerance settings get a delegate that finds the
        /// colored cloud's view model at call time, and last CommonInit recreates
        /// ColoredCloudContainer, which the deserialization constructor does not set.
        /// </summary>
        public override void Restore()
        {
            base.Restore();

            _toleranceSettingsBindable?.Restore(Facade, this, () => Toy?.GetColoredCloud()?.GetViewModel() as IColorizedToyVm);

            CommonInit();
        }

        #endregion Serialization

        private void CommonInit()
        {
            // The checkbox reads MakeColoredCloud through a lambda, so it follows whatever
            // settings bindable exists when it is evaluated.
            ColoredCloudContainer = new ContainerDetailWithCheckBox(() => CloudToCadOrMeshSettingsBindable?.MakeColoredCloud, "CheckBoxExpanderStyle", true);
        }

        public CloudToCadAlignmentViewModel(Alignment toy, IFacade facade) : base(toy, facade)
        {
            CommonInit();
        }

        public override string IconResource =>
            "BestFitCloudToCadIcon";

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.Colorization, Group.None, 1000, null, false, Order = 50)]
        public ContainerDetailWithCheckBox ColoredCloudContainer { get; private set; }

        [UI.BusinessLogic.Mapping.Property(UI.BusinessLogic.Mapping.Group.Summary, false, 0, "AlignmentFitSummaryTemplate", UI.BusinessLogic.Mapping.CompositeGroup.None, false)]
        public FitSummaryAlignmentBindable FitSummaryBindable
        {
            get
            {
                // Building the summary also forces creation of FitDetailsBindable and
                // CloudToCadOrMeshSettingsBindable; fit results are read through a delegate, so
                // the summary always sees the toy's latest LastFitResults.
                return _fitSummaryBindable ??
                       (_fitSummaryBindable = new FitSummaryAlignmentBindable(Facade, Toy,
                           FitDetailsBindable,
                           CloudToCadOrMeshSettingsBindable,
                           () => Toy.LastFitResults,
                           val => GetToleranceDouble.IsOutsideTolerance(val)));
            }
        }

        [UI.BusinessLogic.Mapping.Composite(UI.BusinessLogic.Mapping.CompositeGroup.CloudToCadOrMeshSettings, null, 1000, true)]
        [Drillable(Group.None)]
        public CloudToCadOrMeshSettingsBindable CloudToCadOrMeshSettingsBindable
        {
            get
            {
                return _cloudToCadOrMeshSettingsBindable ??
                        (_cloudToCadOrMeshSettingsBindable = new CloudToCadOrMeshSettingsBindable(Facade, Toy.YieldList()));
            }
        }

        [RefreshableAttribute]
        public AlignmentFitDetailsBindable FitDetailsBindable
        {
            get
            {
                return _fitDetailsBindable ??
                       (_fitDetailsBindable = new AlignmentFitDetailsBindable(Facade, Toy, this));
            }
        }

        [RefreshableAttribute]
        public CloudToyViewModel CloudToyVm
        {
            get
            {
                // Not cached: each read asks the toy for its current colored cloud, and the result
                // is null when there is no cloud or its view model is not a CloudToyViewModel.
                CloudToy cloud = Toy.GetColoredCloud();
                return cloud?.GetViewModel() as CloudToyViewModel;
            }
        }

        /// <summary>
        /// Null whenever CloudToyVm is null.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.Colorization, true, 0, "ToyLengthValueSlider")]
        public LengthIterator CloudPointSizeDisplayProperty => CloudToyVm?.CloudPointSizeDisplayProperty;

        /// <summary>
        /// Null when there is no cloud view model or it has no tolerance settings.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.None, true, 1000, null, UI.BusinessLogic.Mapping.CompositeGroup.None, false, PreferedTemplate = "ColorizerTemplate", Group = Group.Colorization)]
        public IColorizerBindable Colorizer => CloudToyVm?.ToleranceSettingsBindable?.ColorizerBindable;

        /// <summary>
        /// Wraps the reference (nominal) input bucket with a single prompt step that selects the
        /// CAD or mesh.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.Inputs, true, 1000, null, UI.BusinessLogic.Mapping.CompositeGroup.None, false, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplate")]
        public PromptInputsWrapper CadInput =>
            _cadInput ??
            (_cadInput = new PromptInputsWrapper(
            Facade,
            new[] { ReferenceInputBucket },
            new List<IPromptStep>
            {
                new SelectCadOrMeshForCloudToCadAlignmentStep(() => Toy, false)
            },
            () => Strings.CAD_Mesh,
            () => Strings.SetCadForCloudToCadText));

        /// <summary>
        /// Wraps the actual input bucket with a single prompt step that selects the cloud.
        /// </summary>
        [UI.BusinessLogic.Mapping.Property(Group.Inputs, true, 1000, null, UI.BusinessLogic.Mapping.CompositeGroup.None, false, Order = 10, PreferedTemplate = "WrappedPhysicalToyInputsDataTemplate")]
        public PromptInputsWrapper CloudInput =>
            _cloudInput ??
            (_cloudInput = new PromptInputsWrapper(
            Facade,
            new[] { ActualInputBucket },
            new List<IPromptStep>
            {
                new SelectCloudForCloudToCadAlignmentStep(() => Toy, false)
            },
            () => Strings.Cloud,
            () => Strings.Add_CloudBundle));

        [UI.BusinessLogic.Mapping.Property(Group.None, true, 1000, null, UI.BusinessLogic.Mapping.CompositeGroup.None, false, Hide = true)]
        public override ScaleValue InstrumentScaleFactor => base.InstrumentScaleFactor;

        [UI.BusinessLogic.Mapping.Property(Group.Inputs, true, 20, "WrappedPhysicalToyInputsDataTemplateWithoutXYZ", UI.BusinessLogic.Mapping.CompositeGroup.None, false)]
        public ActionInputsWrapper GuidePoints
        {
            get
            {
                // PromptForGuidePoints supplies the workflow and ShowGuidepointPrompt is passed as
                // the predicate, both built on the helper input bucket.
                if (_guidePoints == null)
                {
                    _guidePoints = new ActionInputsWrapper(
                        Facade, PromptForGuidePoints,
                        HelperInputBucket.Yield(),
                        () => GARSALIA.Data.Metrology.Strings.Guide_Points,
                        ShowGuidepointPrompt
                        );
                }

                return _guidePoints;
            }
        }

        protected override void OnDispose()
        {
            // Of the cached bindables, only the fit details are disposed here.
            _fitDetailsBindable?.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// CloudToyVm is raised first because it is recomputed on every read. For example, if
        /// _lastCloudState is null and the display value is true, the two differ, true is stored,
        /// and ColoredCloudOpen becomes true. A later refresh that still sees true changes nothing,
        /// so a container the user collapsed stays collapsed. If the display value turns null, it
        /// is stored but ColoredCloudOpen keeps its value.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(CloudToyVm));
            CloudToyVm?.ProcessorRefresh();

            var lastCloudSetting = _lastCloudState;
            if (lastCloudSetting != CloudToCadOrMeshSettingsBindable.MakeColoredCloud.DisplayValue)
            {
                _lastCloudState = CloudToCadOrMeshSettingsBindable.MakeColoredCloud.DisplayValue;
                if (_lastCloudState.HasValue)
                    ColoredCloudOpen = _lastCloudState.Value;
            }
        }

        public bool ColoredCloudOpen
        {
            get => _coloredCloudOpen == true;
            set
            {
                // Compared as nullable: a first set to false while the field is null still stores
                // the value and raises the change.
                if (_coloredCloudOpen == value)
                    return;
                _coloredCloudOpen = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns null, with no workflow, when the reference bucket holds no CADToy or the actual
        /// bucket yields no clouds for analysis; otherwise the first CADToy is used.
        /// </summary>
        private IPromptWorkflow PromptForGuidePoints()
        {
            // prepare new prompting
            // find cad in input bucket
            var cadToy = ReferenceInputBucket.GetSpecificChildToysAndDrillContainers<CADToy>().FirstOrDefault();
            if (cadToy == null)
                return null;
            var cloudsList = InputBucket.GetCloudsForAnalysis(ActualInputBucket.GetChildToysAndDrillContainers(), false);
            if (!cloudsList.Any())
                return null;
            // AddingInput stays true for the whole workflow and is reset only in the end callback
            // below.
            _guidePoints.AddingInput = true;
            var cloudToCadGuidePointVm = Injector.GetInstance<ICloudToCADGuidepointViewModel>();
            cloudToCadGuidePointVm.Initialize(cadToy, cloudsList, Toy);

            // The guide-point view model is shown as a CloudToCAD pane; the end callback closes
            // that same instance as a transient pane.
            Injector.GetInstance<IWorkspaceManager>().AddPane(PaneType.CloudToCAD, cloudToCadGuidePointVm);

            var guidePointPointWorkflow =
            new PromptWorkflow(
                Facade,
                new AddCADPointForCloudToCADStep(cloudToCadGuidePointVm),
                () => Strings.Cloud_to_CAD_Guide_Points);
            // When the workflow ends, the callback closes the pane, clears AddingInput and
            // refreshes the wrapper, resumes graphical updates, clears
            // OnlyPerformHelperPointsAlignment, reports the toy as changed and requests a dirt
            // sweep.
            guidePointPointWorkflow.DoWhenEnded(
                () =>
                {
                    Injector.GetInstance<IWorkspaceManager>().CloseTransientPane(cloudToCadGuidePointVm);

                    _guidePoints.AddingInput = false;
                    _guidePoints.ProcessorRefresh();

                    Facade.GraphicsPaneMgr.ResumeGraphicalUpdates();

                    ((AlignmentCloudToCADOrMesh)Toy.Behavior).TypedSettings.OnlyPerformHelperPointsAlignment = false;
                    Facade.Building.OnThingChanged(Toy, true, true);

                    Facade.RequestDirtSweep();
                });
            return guidePointPointWorkflow;
        }

        /// <summary>
        /// True only when both buckets exist, the reference bucket holds exactly one CADToy, at
        /// least one cloud is available, every cloud reports the same non-null sole instrument, and
        /// the toy is active. Example: two clouds from different instruments give a set of two, so
        /// the result is false. This check is stricter than PromptForGuidePoints, which accepts the
        /// first of several CAD toys.
        /// </summary>
        private bool ShowGuidepointPrompt()
        {
            if (ReferenceInputBucket == null || ActualInputBucket == null)
                return false;

            if (ReferenceInputBucket.GetSpecificChildToysAndDrillContainers<CADToy>().Count != 1)
                return false;

            var clouds = InputBucket.GetCloudsForAnalysis(ActualInputBucket.GetChildToysAndDrillContainers(), false);
            if (!clouds.Any())
                return false;

            // A HashSet collapses clouds that share an instrument, so a count of one means all
            // clouds share one instrument. That single entry can still be null, which the next
            // check rejects.
            var instruments = clouds.Select(cloudToy => cloudToy.GetSoleInstrument())
                .ToHashSet();

            if (instruments.Count != 1)
                return false;
            if (instruments.First() == null)
                return false;

            return Toy.Active;
        }

        public InputBucket ActualInputBucket => Toy.GetActualInputBucket(false);
        public InputBucket ReferenceInputBucket => Toy.GetNominalInputBucket();
        public InputBucket HelperInputBucket => Toy.GetHelperInputBucketOrAdd();

        /// <summary>
        /// Builds a display label for an input: null gives an empty string, one toy gives its name,
        /// more than one gives a formatted count, and an empty sequence gives Strings.None. For
        /// example, three toys format Strings._0__items with 3.
        /// </summary>
        public static string GetInputToyName(IEnumerable<Toy> toysInInput)
        {
            if (toysInInput == null)
                return "";

            // The input is materialized once so that counting it and taking its first element do
            // not enumerate the source twice.
            var toys = toysInInput.ToList();
            var count = toys.Count();

            switch (count)
            {
                case 1:
                    return toys.First().Name;
                case var n when n > 1:
                    return $"{string.Format(Strings._0__items, count)}";
                default:
                    return Strings.None;
            }
        }

        /// <summary>
        /// Created on first read unless deserialization already supplied an instance; the cloud
        /// view model is resolved through a delegate when it is needed.
        /// </summary>
        [RefreshableAttribute]
        public IToleranceSettingsBindable ToleranceSettingsBindable => _toleranceSettingsBindable ??
                                                                        (_toleranceSettingsBindable = new ToleranceSettingsBindable(Facade, this, () => CloudToyVm));
    }

    /// <summary>
    /// View model for an alignment to a frame, exposing a toggle for choosing the frame and the
    /// construction found in the actual input bucket.
    /// </summary>
    [Serializable]
    public class FrameAlignmentViewModel : AlignmentToyViewModel
    {
        private PromptToggleButtonValue _alignToFrame;
        private FrameAlignmentSettingsBindable _settings;

        [UI.BusinessLogic.Mapping.Container(UI.BusinessLogic.Mapping.Group.FrameFeature, UI.BusinessLogic.Mapping.Group.None, 1000, null, false, Order = 10)]
        public ContainerDetail FrameFeaturesContainer { get; } = new ContainerDetail
        {
            IsExpanded = true
        };

        #region Serialization

        /// <summary>
        /// This class serializes no state of its own; only the base data is read and written.
        /// </summary>
        protected FrameAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion Serialization

        public FrameAlignmentViewModel(Alignment toy, IFacade facade) : base(toy, facade)
        {
        }

        public override string IconResource =>
            "FrameToFrameAlignmentIcon";

        [UI.BusinessLogic.Mapping.Property(Group.None, true, 1000, null, UI.BusinessLogic.Mapping.CompositeGroup.None, false, Hide = true)]
        public override ScaleValue InstrumentScaleFactor => base.InstrumentScaleFactor;

        private bool FrameSelectionActive { get; set; }

        /// <summary>
        /// Shows the name of the first FrameToy found among the nominal bucket's descendants, or
        /// the Nominal_or_World text when there is none; it is recomputed on each read.
        /// </summary>
        private string FrameLabel
        {
            get
            {
                var frames = Toy.GetNominalInputBucket().GetSpecificDescendentToys<FrameToy>();
                return frames.Count > 0 ? frames[0].Name : Strings.Nominal_or_World;
            }
        }

        [Drillable(Group.None)]
        public FrameAlignmentSettingsBindable Settings
        {
            get
            {
                return _settings ??
                       (_settings = new FrameAlignmentSettingsBindable(Facade, Toy.YieldList()));
            }
        }

        [UI.BusinessLogic.Mapping.Property(Group.Details, true, 60, "CapsuleToggleLabelLeft")]
        public PromptToggleButtonValue AlignToFrame
        {
            get
            {
                // The toggle's right-hand label reads FrameLabel on each evaluation, every
                // activation builds a new frame-selection workflow on the nominal input bucket,
                // and the toggle is enabled only while the toy is active.
                return _alignToFrame ??
                       (_alignToFrame = new PromptToggleButtonValue(() => Facade?.PromptingManager, () => Strings.AlignTo, () => FrameLabel, DisplayPropertyTooltip.None, HorizontalAlignment.Left)
                       {
                           DataSource = () => FrameSelectionActive,
                           Workflow = () =>
                           {
                               var setFrameStep = new SelectFrameForFrameAlignmentStep(() => Toy.GetNominalInputBucket());
                               return new PromptWorkflow(Facade,
                                   setFrameStep,
                                   () => Strings.SetAlignmentFrameText);
                           },
                           EnabledCheck = () => Toy.Active
                       });
            }
        }

        /// <summary>
        /// Takes the first Cubby among the direct children of the actual input bucket, fetched with
        /// true, and asks the facade for that toy's view model; when there is no Cubby, the toy
        /// passed is null.
        /// </summary>
        [Drillable(Group.None)]
        public IToyViewModel FrameConstruction =>
            Facade.ViewModelForToy(
                Toy.GetActualInputBucket(true).Children.OfType<Cubby>()
                .FirstOrDefault()?.GetToy());
    }
}
