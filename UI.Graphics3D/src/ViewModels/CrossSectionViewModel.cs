/*
 * A view model for a pane that shows one cross-section cut in a 3D graphics pane, with read-only
 * error and vector values, a section selector, previous and next navigation, and callout,
 * feature-extraction and dimension actions. SetToy wraps the cut, builds the graphics pane view
 * model on its first call, and hands SetupPaneView to that pane view model to run once its pane is
 * created. SetupPaneView stores the cut and its view model, pushes settings and camera to the
 * pane, and, outside Report mode, registers event handlers whose tokens live in fields. OnDispose
 * saves the camera before releasing those tokens and the child view models.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Composition;
using System.Linq;
using System.Windows.Input;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.DimensionUserActions;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.PopupViews;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.Graphics3D.ViewModels
{
    /// <summary>
    /// Exported through System.Composition under ICrossSectionViewModel.
    /// </summary>
    [Export(typeof(ICrossSectionViewModel))]
    public class CrossSectionViewModel : PaneViewModelBase, ICrossSectionViewModel
    {
        /// <summary>
        /// Assigned only in SetupPaneView, so it stays null until the first pane-created action has
        /// run; members that dereference it without a null check depend on that having happened.
        /// </summary>
        public CrossSectionCutToy CrossSectionCutToy { get; private set; }
        /// <summary>
        /// Registration tokens, each disposed before its replacement is registered, so repeated
        /// setups leave one live registration per event.
        /// </summary>
        private IDisposable _crossSectionViewEventToken;
        private IDisposable _refreshToken;
        /// <summary>
        /// Created on first read of VectorMagnitude, LargeMagnitude and SmallMagnitude, and reused
        /// afterwards.
        /// </summary>
        private LengthValue _vectorMagnitude;
        private LengthValue _largeMagnitude;
        private LengthValue _smallMagnitude;
        /// <summary>
        /// Created on first read of SectionList; IncrementOrDecrementCurrentCrossSection writes to
        /// this field directly, so SectionList must have been read before navigation.
        /// </summary>
        private SelectableValue<CrossSectionCutToy> _sectionList;
        private CrossSectionCutToyViewModel _cutToyVm;
        private GraphicsPaneViewModel _graphicsPaneViewModel;
        private CalloutOverlayViewModel _calloutOverlayViewModel;
        /// <summary>
        /// Cached on first read of the matching OnXxxClicked property.
        /// </summary>
        private IUserAction _onLinearDimensionClicked;
        private IUserAction _onAngularDimensionClicked;
        private IUserAction _onPatternDimensionClicked;
        private IDisposable _onMouseOverEventToken;
        private IDisposable _onMouseLeaveEventToken;

        public CrossSectionViewModel(IFacade facade) : base(facade, false, false, false)
        {
        }

        /// <summary>
        /// Explicit interface member that exposes the inherited Facade.
        /// </summary>
        IFacade ICrossSectionViewModel.Facade => Facade;

        public CrossSectionCutToyViewModel CutToyVm
        {
            get { return _cutToyVm; }
            private set
            {
                // Assigning the same reference again raises no notification.
                if (value == _cutToyVm)
                    return;
                _cutToyVm = value;
                RaisePropertyChanged(nameof(CutToyVm));
            }
        }

        public void SetToy(CrossSectionCutToy newToy)
        {
            // A null wrapper unregisters this view and leaves the pane unchanged; a non-null
            // wrapper of another type throws on the cast.
            var wrapper = (CrossSectionCutToyViewModel)Facade.WaitForToyToBeWrapped(newToy);
            if (wrapper is null)
            {
                CrossSectionCutViewsManager.RemovingCutToyView(this);
                return;
            }
            // The graphics pane is built only on the first call. Its role depends on ViewMode: the
            // cross-section view for Default, the report or layout one otherwise. Only the Default mode gets a callout overlay.
            if (GraphicsPaneViewModel is null)
            {
                // The role is fixed here, so ViewMode must be set before the first SetToy to take
                // effect.
                GraphicsPaneViewModel = new GraphicsPaneViewModel(Facade, true, ViewMode == CrossSectionViewMode.Default ? GraphicViewRole.CrossSection : ViewMode == CrossSectionViewMode.Report ? GraphicViewRole.ReportCrossSection : GraphicViewRole.CrossSectionInLayout, new GraphicSettings(DisplayMode.Artistic, Projection.Ortho));
                if (ViewMode == CrossSectionViewMode.Default)
                    CalloutOverlayViewModel = new CalloutOverlayViewModel(Facade, BuildCalloutList, GraphicsPaneViewModel);
            }
            else
                CutToyVm.GraphicSettings.CameraState = GraphicsPane.GetCameraState();
            // Setup needs a live pane, so it runs from the pane-created action; the overlay
            // refresh then gets a null overlay outside Default mode.
            GraphicsPaneViewModel.AddOnPaneCreatedAction(() =>
            {
                SetupPaneView(newToy);
                Facade.RequestRefresh(CalloutOverlayViewModel);
            });
        }

        public void UpdateCamera()
        {
            // Recomputes the camera for the current cut with initializing set to false and applies
            // it to the pane.
            GraphicsPane.SetCameraState(CutToyVm.GetUpdatedCrossSectionCameraState(false, GraphicsPane));
        }

        private IEnumerable<CalloutCubbyViewModel> BuildCalloutList()
        {
            // Takes the Cubby children of the vector group's callout node, maps each to its view
            // model and keeps the CalloutCubbyViewModel ones; a missing vector group or callout
            // node yields an empty list.
            return CrossSectionCutToy.GetVectorGroup()?.GetCalloutNode()?.Children
                       .OfType<Cubby>()
                       .Select(cub => Facade.ViewModelForCubby(cub))
                       .OfType<CalloutCubbyViewModel>()
                   ?? new List<CalloutCubbyViewModel>();
        }

        /// <summary>
        /// Null until SetToy has created GraphicsPaneViewModel.
        /// </summary>
        private IGraphicsPane GraphicsPane => GraphicsPaneViewModel.GraphicsPane;

        [Refreshable]
        public GraphicsPaneViewModel GraphicsPaneViewModel
        {
            get { return _graphicsPaneViewModel; }
            private set
            {
                _graphicsPaneViewModel = value;
                RaisePropertyChanged(nameof(GraphicsPaneViewModel));
            }
        }

        [Refreshable]
        public CalloutOverlayViewModel CalloutOverlayViewModel
        {
            get { return _calloutOverlayViewModel; }
            private set
            {
                _calloutOverlayViewModel = value;
                RaisePropertyChanged(nameof(CalloutOverlayViewModel));
            }
        }

        public string CutPoints
        {
            get
            {
                // Reports the number of cut results, or "0" when no cut is set or it has no
                // results; ProcessorRefresh raises its change notification.
                if (CrossSectionCutToy?.Results != null)
                {
                    return CrossSectionCutToy?.Results.Count.ToString();
                }
                return (0).ToString();
            }
        }

        public CrossSectionViewMode ViewMode { get; set; }

        public LengthValue VectorMagnitude
        {
            get
            {
                // Disabled display of the highlighted vector's signed magnitude, visible only
                // while the highlight list has an entry; the mouse handlers refresh it.
                if (_vectorMagnitude is null)
                    _vectorMagnitude = new LengthValue(() => CrossSectionCutToy.GetFacade())
                    {
                        EnabledCheck = () => false,
                        DataSource = () => GetHighlightedVectorMagnitude(),
                        VisibilityCheck = () => CutToyVm.VectorGroupToyViewModel?.VectorHighlightList.Any() ?? false
                    };
                return _vectorMagnitude;
            }
        }

        [Refreshable]
        public LengthValue LargeMagnitude
        {
            get
            {
                if (_largeMagnitude is null)
                {
                    // Disabled display of the cut view model's MaxError building value.
                    _largeMagnitude = new LengthValue(() => CrossSectionCutToy.GetFacade())
                    {
                        EnabledCheck = () => false,
                        DataSource = () => CutToyVm?.MaxError.BuildingValue
                    };
                }
                return _largeMagnitude;
            }
        }

        [Refreshable]
        public LengthValue SmallMagnitude
        {
            get
            {
                if (_smallMagnitude is null)
                {
                    // Disabled display of the cut view model's MinError building value.
                    _smallMagnitude = new LengthValue(() => CrossSectionCutToy.GetFacade())
                    {
                        EnabledCheck = () => false,
                        DataSource = () => CutToyVm?.MinError.BuildingValue
                    };
                }
                return _smallMagnitude;
            }
        }

        [Refreshable]
        public IColorizerBindable ColorBar => CrossSectionCutToy?.GetParentCrossSectionAnalysis()?.GetViewModel<CrossSectionAnalysisToyViewModel>()?.ToleranceSettingsBindable?.ColorizerBindable;

        [Refreshable]
        public SelectableValue<CrossSectionCutToy> SectionList
        {
            get
            {
                if (_sectionList is null)
                {
                    // The list is re-read from the parent analysis's section cuts, and the current
                    // item is whatever cut is shown.
                    _sectionList = new SelectableValue<CrossSectionCutToy>(listCanChange: true, () =>
                    {
                        var xsCutAlbum = CrossSectionCutToy.GetParentCrossSectionAnalysis();
                        return xsCutAlbum?.GetSectionCuts();
                    }, () => CrossSectionCutToy, () => Strings.SectionList)
                    {
                        // A user pick is passed to SetToy, which switches the pane to that cut.
                        OnUserChanged = () =>
                        {
                            SetToy(_sectionList.CurrentSelection);
                            return null;
                        },
                    };
                    // Items are shown by their Name.
                    _sectionList.NamerFunc = type => type.Name;
                }
                return _sectionList;
            }
        }

        /// <summary>
        /// The lambda contains no await, so navigation runs synchronously when the command
        /// executes.
        /// </summary>
        public ICommand OnPreviousSection => new DelegateCommand(async () =>
        {
            IncrementOrDecrementCurrentCrossSection(increment: false);
        });

        public ICommand OnNextSection => new DelegateCommand(async () =>
        {
            IncrementOrDecrementCurrentCrossSection(increment: true);
        });

        void IncrementOrDecrementCurrentCrossSection(bool increment)
        {
            var xsCutAlbum = CrossSectionCutToy.GetParentCrossSectionAnalysis();
            if (xsCutAlbum is null)
                return;

            // Indices wrap around: with four cuts at indices 0 to 3, stepping forward from 3 gives
            // 4, which becomes 0, and stepping back from 0 gives -1, which becomes 3.
            var currentIndex = xsCutAlbum.GetSectionCuts().IndexOf(CrossSectionCutToy) + (increment ? 1 : -1);
            var lastIndex = xsCutAlbum.GetSectionCuts().Count - 1;
            if (currentIndex < 0)
                currentIndex = lastIndex;
            else if (currentIndex > lastIndex)
                currentIndex = 0;
            var next = xsCutAlbum.GetSectionCuts().ElementAt(currentIndex);
            // The new cut is applied through the section list's selection, not through SetToy
            // directly.
            _sectionList.CurrentSelection = next;
        }

        /// <summary>
        /// Taken from the parent analysis's vector group bindable; null when there is no parent
        /// analysis or view model.
        /// </summary>
        public IIterativeValue VectorMagnification => CrossSectionCutToy.GetParentCrossSectionAnalysis()?.GetViewModel<CrossSectionAnalysisToyViewModel>()?.VectorGroupBindable
           .VectorMagnificationDisplay;

        public ICommand OnCreateCalloutClicked => new DelegateCommand(async () =>
        {
            // Starts a one-step prompt workflow that adds callouts in this view's graphics pane.
            var calloutStep = new AddCrossSectionCalloutStep(GraphicsPaneViewModel);
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> { calloutStep },
                () => Strings.Create_Regional_Callouts));
        });

        public ICommand OnExtractFeaturesClicked => new DelegateCommand(async () =>
        {
            // Starts a one-step prompt workflow that extracts features from the cut's splines.
            var step = new ExtractNominalFromCutSplinesStep(GraphicsPaneViewModel);
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade,
                new List<IPromptStep> { step },
                () => Strings.Extract_CrossSection_Features));
        });

        public IUserAction OnLinearDimensionClicked
        {
            get
            {
                // The action gets a getter for CrossSectionCutToy, so it sees the current cut
                // after a switch, but GraphicsPaneViewModel is read once, when the action is
                // created.
                return _onLinearDimensionClicked ??= new AddCrossSectionLinearDimensionUserAction(() => CrossSectionCutToy, GraphicsPaneViewModel) { Facade = Facade };
            }
        }

        public IUserAction OnAngularDimensionClicked
        {
            get
            {
                return _onAngularDimensionClicked ??= new AddCrossSectionAngularDimensionUserAction(() => CrossSectionCutToy, GraphicsPaneViewModel) { Facade = Facade };
            }
        }

        public IUserAction OnPatternDimensionClicked
        {
            get
            {
                return _onPatternDimensionClicked ??= new AddCrossSectionCircularPatternDimensionUserAction(() => CrossSectionCutToy, GraphicsPaneViewModel) { Facade = Facade };
            }
        }

        void SetupPaneView(CrossSectionCutToy toy)
        {
            CrossSectionCutToy = toy;
            // The cut and its view model are replaced together, and all the steps below read the
            // new CutToyVm.
            CutToyVm = (CrossSectionCutToyViewModel)Facade.ViewModelForToy(toy);

            // Updates are paused so the filter, settings and camera reach the pane as one change.
            GraphicsPane.PauseGraphicalUpdates();
            SetGraphicsFilter();
            var gs = CutToyVm.GraphicSettings;
            // A camera is computed with initializing set to true only when the cut has no saved
            // one, so a camera stored by SetToy or OnDispose is kept.
            gs.CameraState ??= CutToyVm.GetUpdatedCrossSectionCameraState(initializing: true, GraphicsPane);

            GraphicsPaneViewModel.GraphicSettings = gs;
            GraphicsPaneViewModel.PushSettingsToPane();
            GraphicsPane.ResumeGraphicalUpdates();

            // Report mode registers no interactive handlers, but still gets the refresh request at
            // the end.
            if (ViewMode != CrossSectionViewMode.Report)
            {
                _crossSectionViewEventToken?.Dispose();
                // The reverse-view event recomputes and applies the camera for the cut.
                _crossSectionViewEventToken = CutToyVm.ViewEventManager.Register(CrossSectionViewEvents.ReverseView, () => GraphicsPane.SetCameraState(CutToyVm.GetUpdatedCrossSectionCameraState(false, GraphicsPane)));
                _onMouseOverEventToken?.Dispose();
                _onMouseOverEventToken = GraphicsPaneViewModel.EventManager.Register(GraphicsPaneEvent.OnMouseOver, payload =>
                {
                    // Hover is ignored while a prompt is active.
                    if (Facade.PromptingManager.PromptingActive)
                        return;
                    var info = (SelectedObInfo)payload;
                    if (ReferenceEquals(info.Ob, CutToyVm.VectorGroupToyViewModel))
                    {
                        var i = info.Index;
                        var l = CutToyVm.VectorGroupToyViewModel.VectorHighlightList;
                        // The highlight list is replaced by the single hovered index, so at most
                        // one vector is highlighted by hover.
                        l.Clear();
                        l.Add(i);
                        GraphicsPane.UpdateGraphicsForObjects(CutToyVm.VectorGroupToyViewModel.Yield(), GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
                        VectorMagnitude?.ProcessorRefresh();
                    }
                });
                _onMouseLeaveEventToken?.Dispose();
                _onMouseLeaveEventToken = GraphicsPaneViewModel.EventManager.Register(GraphicsPaneEvent.OnMouseLeave, payload =>
                {
                    if (Facade.PromptingManager.PromptingActive)
                        return;
                    // Leaving the vector group clears every highlight and refreshes its graphics
                    // and the magnitude display.
                    if (ReferenceEquals(((SelectedObInfo)payload).Ob, CutToyVm.VectorGroupToyViewModel))
                    {
                        CutToyVm.VectorGroupToyViewModel.VectorHighlightList.Clear();
                        GraphicsPane.UpdateGraphicsForObjects(CutToyVm.VectorGroupToyViewModel.Yield(), GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
                        VectorMagnitude?.ProcessorRefresh();
                    }
                });
                // Mouse-over selection is enabled with every other listed feature off.
                GraphicsPane.MouseOverSelectionModeFeatures = new SelectionModeFeatures
                {
                    Enabled = true,
                    PointSelection = false,
                    CloudSelectionReturnIndividualPoints = false,
                    GeomExtract = false,
                    GeomExtractSlotSearch = false,
                    OnFaceSelectionExtractClosestEdgePoint = false,
                    SelectedPointAndNormalOnCADModelUseExactGeometry = false,
                    OnlySelectDraggableEntities = false,
                    MeshGetClosestVertex = false,
                    IgnoreCADEdges = false,
                };
                _refreshToken?.Dispose();
                // A finished refresh of the cut's view model triggers a refresh of this pane's bound values.
                _refreshToken = CutToyVm.EventManager.Register(ToyVmEvent.Refresh, () =>
               {
                   Facade.RequestRefresh(this);
               });
            }

            Facade.RequestRefresh(this);
        }

        double GetHighlightedVectorMagnitude()
        {
            // Uses the first highlighted index or -1; with the list holding 5, vector 5's signed
            // magnitude is returned if TryGet finds it, and an empty list or an index not found
            // returns -1.
            var i = CutToyVm.VectorGroupToyViewModel?.VectorHighlightList.DefaultIfEmpty(-1).First() ?? -1;
            if (i >= 0 && CrossSectionCutToy.GetVectorGroup().Vectors.TryGet(i, out var item))
                return item.GetSignedMagnitude();

            return -1;
        }

        void SetGraphicsFilter()
        {
            // The argument is true only in Default mode.
            var newFilter = CutToyVm.GetItemsForGraphicsDisplay(ViewMode == CrossSectionViewMode.Default);
            var currentFilter = GraphicsPane.GetObjectFilter();
            // Set equality ignores order and duplicates, so the pane's filter is replaced only
            // when its contents differ.
            if (!newFilter.SetEquals(currentFilter))
                GraphicsPane.SetObjectFilter(newFilter);
        }

        protected override void OnDispose()
        {
            // The camera is read before GraphicsPaneViewModel is disposed below, and is stored in
            // the cut's settings for the next view of that cut.
            CutToyVm.GraphicSettings.CameraState = GraphicsPane.GetCameraState();
            CrossSectionCutViewsManager.RemovingCutToyView(this);
            _crossSectionViewEventToken?.Dispose();
            _refreshToken?.Dispose();
            _onMouseOverEventToken?.Dispose();
            _onMouseLeaveEventToken?.Dispose();
            // The overlay exists only in Default mode, hence the null check.
            CalloutOverlayViewModel?.Dispose();
            GraphicsPaneViewModel.Dispose();
            base.OnDispose();
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            RaisePropertyChanged(nameof(CutPoints));
            // The displayed items are rechecked on every refresh and applied only if they changed.
            SetGraphicsFilter();
            Facade.RequestRefresh(CalloutOverlayViewModel);

            // CanExecuteChanged is posted to the UI dispatcher and runs later; reading these
            // properties there creates any action not yet cached.
            GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
           {
               OnLinearDimensionClicked.RaiseCanExecuteChanged();
               OnAngularDimensionClicked.RaiseCanExecuteChanged();
               OnPatternDimensionClicked.RaiseCanExecuteChanged();
           }));
        }
    }
}
