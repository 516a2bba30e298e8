using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    /// <summary>
    /// The view model for a single cross-section cut. It holds its own graphic settings, statistics
    /// and the commands that open cut views.
    /// </summary>
    [Serializable]
    public class CrossSectionCutToyViewModel : ToyViewModel<CrossSectionCutToy>, IAppearInGraphics
    {
        private IGraphicSettings _graphicSettings;
        /// <summary>
        /// A reference to the GraphicSettings object for this toy.
        /// </summary>
        public IGraphicSettings GraphicSettings => _graphicSettings;

        /// <summary>
        /// Get the VectorGroupToyViewModel for this cut.
        /// </summary>
        public VectorGroupToyViewModel VectorGroupToyViewModel
        {
            // This may block until the vector group has been wrapped in a view model.
            get => (VectorGroupToyViewModel)Facade.WaitForToyToBeWrapped(Toy.GetVectorGroup());
        }

        /// <summary>
        /// Get the CrossSectionCloudToy associated with this Cut.
        /// </summary>
        public CloudToyViewModel CloudSliceToyViewModel
        {
            get => (CloudToyViewModel)Facade.WaitForToyToBeWrapped(Toy.GetCloudSlice());
        }

        /// <inheritdoc />
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The saved camera state travels inside GraphicSettings. The constructor also still
            // accepts a separate "SavedCameraState" key.
            info.AddValue("GraphicSettings", _graphicSettings);
        }

        /// <summary>
        /// An EventManager used to fire certain events at the View level (because a view is needed to implement any of this functionality).
        /// </summary>
        public EventManager<CrossSectionViewEvents> ViewEventManager { get; } = new EventManager<CrossSectionViewEvents>(CrossSectionViewEvents.OnDispose);

        /// <summary>
        /// A list of the spline indexes that should be highlighted based on User-over.
        /// Thread safe because processor refresh might change these but client side rendering is on a different thread.
        /// </summary>
        public readonly GarsaliaThreadSafeHashSet<int> SplineHighlightList = new GarsaliaThreadSafeHashSet<int>();

        /// <summary>
        /// Options around the statistics tht are part of the Cross Section Cut.
        /// </summary>
        [Container(Group.Statistics, Group.None, 2000)]
        public ContainerDetail StatisticsGroup { get; } = new ContainerDetail{ IsExpanded = true};

        /// <inheritdoc />
        protected CrossSectionCutToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // If the settings are missing from the saved data, defaults are used so the field is
            // never null after this constructor.
            if (!info.GetValue("GraphicSettings", out _graphicSettings))
            {
                _graphicSettings = DefaultCrossSectionGraphicSettings();
            }
            // A separately stored camera, when present, overrides the camera inside the settings.
            if (info.GetValue("SavedCameraState", out CameraState camera))
			{
				GraphicSettings.CameraState = camera;
			}
        }

        /// <summary>
        /// <see cref="ToyViewModel{TToyType}.ToyViewModel(TToyType)"/>
        /// </summary>
        public CrossSectionCutToyViewModel(CrossSectionCutToy sectionCutToy, IFacade facade) : base(sectionCutToy, facade)
        {
            // Toy is assigned again here even though the base constructor already received it.
            Toy = sectionCutToy;

            _graphicSettings = DefaultCrossSectionGraphicSettings();
        }

        /// <inheritdoc />
        public override void Restore()
        {
            base.Restore();
            // This assumes _graphicSettings is non-null, which both constructors ensure.
            _graphicSettings.Restore(Facade);
        }

        /// <summary>
        /// Constructs a GraphicSettings object with a ShowProbes and OrbitOperator settings set to false.  
        /// </summary>
        public static GraphicSettings DefaultCrossSectionGraphicSettings()
        {
            // Cut views use a parallel projection with orbit and probes turned off. A null camera
            // means the first display computes one.
            return new GraphicSettings(DisplayMode.Artistic, Projection.Ortho)
            {
                EnableOrbitOperator = false,
                ShowProbes = false,
                CameraState = null
            };
        }

        /// <inheritdoc />
        public override string AdornmentIconResource
        {
            get
            {
                // This getter also sets AdornmentToolTip, so reading the icon updates the tooltip
                // as a side effect.
                if (!Toy.Valid)
                {
                    AdornmentToolTip = Strings.Entity_is_not_currently_valid_;
                    return @"ExclamationIcon";
                }
                AdornmentToolTip = null;
                return @"BlankControlTemplate";

            }

        }

        /// <inheritdoc />
        public override string IconResource => @"CrossSectionCutIcon";

        /// <inheritdoc />
        protected override void OnDispose()
        {
            ViewEventManager.Dispose();
            // The event manager is disposed before the cut's views are removed.
            CrossSectionCutViewsManager.RemovingCutToy(Toy);
            base.OnDispose();
        }

        private CrossSectionAnalysisToyViewModel GetParentViewModel()
        {
            // The nearest CrossSectionAnalysis ancestor supplies the tolerance. The result is null
            // when the cut has no such ancestor.
            var parentCutAnalysis = Toy.GetFirstTypeInPathsToRoot<CrossSectionAnalysis>();
            return parentCutAnalysis?.GetViewModel<CrossSectionAnalysisToyViewModel>();
        }

        /// <inheritdoc />
        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            var ret = base.GraphicItemsIAffect(safety);

            var vectorToy = Toy.GetVectorGroup();
            if (vectorToy != null)
            {
                // Refreshing this cut's graphics also refreshes its vector group.
                ret.Add(Facade.ViewModelForToy(vectorToy));
            }

            return ret;
        }

        /// <summary>
        /// Based on internal heuristics, determines if this Cross Section Cut is invalid.  This can occur for
        /// a large variety of reasons.
        /// </summary>
        public bool CutIsValid
        {
            get => Toy?.Valid ?? false;
        }

        private TextValue _cutPlaneNameDisplay;
        /// <summary>
        /// The Display Property that tells the name of the cutting plane this Cut is using.
        /// </summary>
        [Property(Group.None, Order = 5, Intersectable = true, PreferedTemplate = "TextEntryLabelLeft")]
        public TextValue CutPlaneNameDisplay
        {
            get => _cutPlaneNameDisplay ?? (_cutPlaneNameDisplay = new TextValue(() => Facade, () => Strings.Cut_Plane, DisplayPropertyTooltip.None, true)
            {
                DataSource = () => Toy.PlaneToyObject.Name,
            });
        }

        /// <summary>
        /// Normally the cross section graphic is viewed in the direction of the Cut Plane's normal vector.
        /// Sometimes that direction is backwards.  When that happens, it can be helpful to turn on this
        /// flag to see the graphic from the 'correct' perspective.  I'm primarily aware of this helping
        /// with airfoil inspection.
        /// </summary>
        public bool ReverseView { get; private set; } = false;
        private BoolValue _reverseView;
        /// <summary>
        /// Property that controls the ReverseView flag.
        /// </summary>
        [Property(Group.None, Order = 10, Intersectable = true, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ReverseViewDisplay
        {
            get
            {
                if (_reverseView == null)
                {
                    _reverseView = new BoolValue(() => Strings.Reverse_View, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => ReverseView,
                    };
                    _reverseView.CommandWhenChanged = (val) =>
                    {
                        ReverseView = val;
                        CrossSectionCutViewsManager.UpdateViewsMatchingCutToy(Toy);
                        return null;
                    };
                }
                return _reverseView;
            }
        }

        private ButtonValue _showCutView;
        /// <summary>
        /// This Display Property causes the cross section graphic to appear in the layout graphics when it is clicked.
        /// </summary>
        [Property(Group.None, Order = 15, Intersectable = true, PreferedTemplate = "ButtonNoLabel")]
        public ButtonValue ShowCutView
        {
            get
            {
                return _showCutView ?? (_showCutView = new ButtonValue(null, () => Strings.Show_Cross_Section_View, DisplayPropertyTooltip.None, UI.BusinessLogic.DisplayProperties.HorizontalAlignment.Center)
                {
                    OnUserClicked = () =>
                    {
                        CrossSectionCutViewsManager.AddNewCutView(Toy);
                        return null;
                    },
                });
            }
        }

        private IntValue _cutPointCount;
        /// <summary>
        /// This Displays the phyiscal count of points that comprised this Cross Section Cut.
        /// </summary>
        [Property(Group.Statistics, Order = 2, Intersectable = true, Composite = CompositeGroup.CutStatistics)]
        public IntValue CutPointCount
        {
            get
            {
                return _cutPointCount ?? (_cutPointCount = new IntValue(() => Toy.GetFacade(), () => Strings.Points, DisplayPropertyTooltip.None, true)
                {
                    DataSource = () => Toy?.Results?.Count ?? 0,
                });
            }
        }

        private LengthValue _maxError;
        /// <summary>
        /// This Displays the Maximum probe depth hit between all of the points in this Cross Section Cut.
        /// </summary>
        [Property(Group.Statistics, Order = 2, Intersectable = true, Composite = CompositeGroup.CutStatistics)]
        public LengthValue MaxError
        {
            get
            {
                return _maxError ?? (_maxError = new LengthValue(() => Toy.GetFacade(), () => Strings.Max, DisplayPropertyTooltip.None, isReadOnly: true)
                {
                    DataSource = () => (Toy?.GetMinMaxWhiskers())?.Item2.GetSignedMagnitude(),
                });
            }
        }

        private LengthValue _minError;
        [Property(Group.Statistics, Order = 2, Intersectable = true, Composite = CompositeGroup.CutStatistics)]
        public LengthValue MinError
        {
            get
            {
                // Item1 of the whiskers is the minimum.
                return _minError ?? (_minError = new LengthValue(() => Toy.GetFacade(), () => Strings.Min, DisplayPropertyTooltip.None, isReadOnly: true)
                {
                    DataSource = () => (Toy?.GetMinMaxWhiskers())?.Item1.GetSignedMagnitude(),
                });
            }
        }

        private LengthValue _cutRms;
        /// <summary>
        /// This Displays the Root Mean Squared value of this Cross Section Cut.  
        /// </summary>
        [Property(Group.Statistics, Order = 2, Intersectable = true, Composite = CompositeGroup.CutStatistics)]
        public LengthValue CutRms
        {
            get
            {
                return _cutRms ?? (_cutRms = new LengthValue(() => Toy.GetFacade(), () => Strings.RMS, DisplayPropertyTooltip.None, isReadOnly: true)
                {
                    DataSource = () => Toy?.Results?.Rms,
                });
            }
        }

        private LengthValue _maxAbsoluteError;
        /// <summary>
        /// This Displays the maximum of all the probe depths and the minimum of all the probe depth reversed into a positive magnitude.  
        /// </summary>
        [Property(Group.Statistics, Order = 2, Intersectable = true, Composite = CompositeGroup.CutStatistics)]
        public LengthValue MaxAbsoluteError
        {
            get
            {
                return _maxAbsoluteError ?? (_maxAbsoluteError = new LengthValue(() => Toy.GetFacade(), () => Strings.Max_Absolute_Error, DisplayPropertyTooltip.None, isReadOnly: true)
                {
                    DataSource = () => Toy?.Results?.Max,
                });
            }
        }

        private BoolValue _isOutsideTolerance;
        /// <summary>
        /// A Bindable that allows the User to view whether any of the points in this Cross Section Cut lie outside
        /// the tolerance level <see cref="CrossSectionAnalysisSettings.Tolerance"/>.
        /// </summary>
        [Refreshable]
        public BoolValue IsOutsideTolerance
        {
            get
            {
                return _isOutsideTolerance ?? (_isOutsideTolerance = new BoolValue(() => Strings.Outside_Tolerance, DisplayPropertyTooltip.None)
                {
                    DataSource = () =>
                    {
                        // When there is no parent analysis, the cut is never reported as outside
                        // tolerance.
                        var tolerance = GetParentViewModel()?.GetToleranceDouble;
                        if (tolerance == null)
                        {
                            return false;
                        }

                        var whiskers = Toy?.GetMinMaxWhiskers();
                        if (!whiskers.HasValue)
                        {
                            return false;
                        }

                        var min = whiskers.Value.Item1.GetSignedMagnitude();
                        var max = whiskers.Value.Item2.GetSignedMagnitude();
                        // Only the two extremes are tested. If the minimum and maximum are both
                        // inside the tolerance, every point between them is treated as inside too.
                        return tolerance.IsOutsideTolerance(min) || tolerance.IsOutsideTolerance(max);
                    }
                });
            }
        }

        /// <summary>
        /// Gets the camera state to be used for this cut's display in a cut view.
        /// </summary>
        /// <param name="initializing"></param>
        /// <param name="graphicsPane"></param>
        /// <returns></returns>
        public CameraState GetUpdatedCrossSectionCameraState(bool initializing, IGraphicsPane graphicsPane)
        {
            // By default the camera looks against the plane normal. ReverseView keeps the normal
            // direction unchanged. Reverse() mutates the local copy in place.
            var viewDirection = Toy.SectionPlane.Frame.GetZAxis();
            if (!ReverseView)
            {
                viewDirection.Reverse();
            }
            // On the first display the up direction is a best guess; after that the pane's current
            // up vector is kept so the view does not spin.
            var worldUpDirection = initializing
                ? CameraHelper.GetBestGuessForWorldUpDirection(Facade)
                : graphicsPane.GetCameraState().UpVector;
            // The up direction is adjusted so it is not parallel to the view direction before the
            // autoscaled camera is built.
            CameraHelper.DeconflictViewAndUpDirections(ref viewDirection, ref worldUpDirection);
            return graphicsPane.GetAutoscaledCamera(viewDirection, worldUpDirection.ToUnitVector());
        }

        /// <summary>
        /// Gets the view models associated with Toys to display in in the associated cut view directly.
        /// </summary>
        /// <param name="includeCallouts">determines if callouts pointing to the cut toy should also be returned.</param>
        /// <returns>A list of view models associated with this cut cut.</returns>
        public HashSet<object> GetItemsForGraphicsDisplay(bool includeCallouts)
        {
            // This waits on the vector group and cloud slice to be wrapped. A HashSet removes
            // duplicate entries.
            var toys = new HashSet<object> { this, VectorGroupToyViewModel, CloudSliceToyViewModel };
            if (includeCallouts)
            {
                // Callouts are matched by the cut's vector group, not by the cut itself.
                var calloutVms = Facade.AllToyViewModelsOfType<CrossSectionRegionalCalloutToyViewModel>().Where(c => c.Toy.GetData() == Toy.GetVectorGroup());
                toys.UnionWith(calloutVms);
            }
            var featureNode = Toy.GetFeaturesNode();
            if (featureNode != null)
            {
                var cutPlane = Toy.PlaneToyObject;
                // The cut plane is excluded so it is not drawn again inside its own section view.
                toys.UnionWith(featureNode.GetSpecificDescendentToys<PhysicalToy>().Where(physToy => physToy != cutPlane)
                    .Select(pToy => Facade.WaitForToyToBeWrapped(pToy)));
            }
            return toys;
        }

        /// <inheritdoc />
        public override void ProcessorRefresh()
        {
            // Validity can change with each processor run, so both the bound flag and the
            // adornment icon are re-raised.
            RaisePropertyChanged(nameof(CutIsValid));
            RaisePropertyChanged(nameof(AdornmentIconResource));
            base.ProcessorRefresh();
        }
    }
}
