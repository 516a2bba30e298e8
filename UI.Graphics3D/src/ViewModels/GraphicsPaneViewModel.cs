/*
 * Serves as the view model behind one 3D graphics pane: it holds the display settings, forwards
 * them to the native pane, and turns the pane's mouse, drag, drop and camera callbacks into
 * selection, prompting and event-manager calls. The pane arrives late through SetPane; until then,
 * work is queued with AddOnPaneCreatedAction. SetPane runs that queue, pushes settings, colors and
 * selection proximity, then subscribes to aggregator and app events. Each setting property writes
 * to GraphicSettings first and then updates the pane, so the settings object stays the source of
 * truth that PushSettingsToPane replays. Clicks and area selections meet in ProcessSelect, which
 * sends component-level hits to component selection and the rest to the normal selection manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using Prism.Commands;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.GraphicsPane;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using UI.Graphics3D.Models;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings;

namespace UI.Graphics3D.ViewModels
{
    public class GraphicsPaneViewModel : PaneViewModelBase, IGraphicsPaneContainer, IGraphicsPaneViewModel
    {
        /// <summary>
        /// Shared by every instance and created when the type is first used; IsKeyPressed uses the
        /// keyboard helper to turn a pane-supplied key object into the key type
        /// GraphicsKeyStateManager expects.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GraphicsPaneViewModel");
        private static readonly IKeyboardHelper _keyboardHelper = IoC.GetInstance<IKeyboardHelper>();

        /// <summary>
        /// The last three base arguments are fixed to false for every graphics pane, whatever the
        /// caller passes for the other parameters.
        /// </summary>
        public GraphicsPaneViewModel(IFacade facade, bool filteredPane, GraphicViewRole graphicViewRole, IGraphicSettings graphicSettings) : base(facade, false, false, false)
        {
            GraphicViewRole = graphicViewRole;
            FilteredPane = filteredPane;
            // This is assigned to the field rather than the property so the setter does not raise
            // notifications or replace a color bar overlay that does not exist yet.
            _graphicSettings = graphicSettings;

            // Unit tests get a test double at once, so GraphicsPane is never null there even
            // though SetPane is never called.
            if (Globals.InUnitTest)
            {
                GraphicsPane = new GraphicsPaneTestDouble();
            }

            LayoutWrapper = new LabelLayoutWrapper(this);
            // GraphicSettings already returns the value assigned above, so the first overlay is
            // built from the constructor's settings; OnDispose depends on this overlay always
            // being non-null.
            ColorBarOverlay = new ColorBarOverlay(Facade, GraphicSettings);
        }

        /// <summary>
        /// Holds actions that arrive before a pane exists; SetPane runs and clears them, and
        /// OnDispose clears any left over.
        /// </summary>
        private readonly List<Action> _onPaneCreated = new List<Action>();
        private IGraphicSettings _graphicSettings;
        private IColorBarOverlay _colorBarOverlay;
        /// <summary>
        /// Holds the component hit that prompting was last told about during mouse-over, so a
        /// Loiter event can tell a new component from the same one; Leave resets it to null.
        /// </summary>
        private IComponentSelection currentMouseOverComponentSelection;


        public IGraphicsPane GraphicsPane { get; private set; }
        /// <summary>
        /// Replacing the settings object does not push anything to the pane by itself; callers must
        /// call PushSettingsToPane for the pane to reflect the new values.
        /// </summary>
        public IGraphicSettings GraphicSettings
        {
            get => _graphicSettings;
            set
            {
                _graphicSettings = value;
                // Every setting property reads its value from GraphicSettings, so each one that
                // bindings display is re-announced when the whole object changes.
                RaisePropertyChanged("DisplayMode");
                RaisePropertyChanged("ProjectionMode");
                RaisePropertyChanged("ShowAxisTriad");
                RaisePropertyChanged("RelativeToWorkingFrame");
                RaisePropertyChanged("EyeDomeLightingEnabled");
                RaisePropertyChanged("ShowFpsMeter");
                RaisePropertyChanged("ShowProbes");
                RaisePropertyChanged("AutoArrangeCallouts");
                RaisePropertyChanged("ShowCallouts");
                RaisePropertyChanged("DrawNormals");
                RaisePropertyChanged("DrawPointLabels");
                // The new overlay is published through ColorBarOverlay before the old one is
                // disposed, so bindings move to the new overlay and never hold a disposed one.
                var oldOverlay = ColorBarOverlay;
                ColorBarOverlay = new ColorBarOverlay(Facade, value);
                oldOverlay.Dispose();
            }
        }

        public bool FilteredPane { get; }
        public GraphicViewRole GraphicViewRole { get; }
        public bool AnyMouseDown { get; set; }
        /// <summary>
        /// Resolves the license wrapper on each read instead of caching the result.
        /// </summary>
        public bool ShowDemoWatermark => GarsaliaLightVmBase.Injector.GetInstance<ILicenseAndAnalyticsWrapper>().IsDemoLicense();

        #region Graph Pane Properties

        /// <summary>
        /// Distances are in inches; component edit uses the tighter value (0.025 instead of 0.075,
        /// three times smaller) so that picking individual components needs the cursor closer to
        /// them.
        /// </summary>
        public const double DefaultGraphicalSelectionProximityInInches = 0.075;
        public const double ComponentGraphicalSelectionProximityInInches = 0.025;

        public bool IsInDrawing => GraphicViewRole == GraphicViewRole.Drawing;

        /// <summary>
        /// Both cross-section roles count here, while only CrossSectionInLayout shares the printing
        /// colors with Drawing in SetPaneColors.
        /// </summary>
        public bool IsForCrossSection => GraphicViewRole == GraphicViewRole.CrossSection || GraphicViewRole == GraphicViewRole.CrossSectionInLayout;

        public bool InstCameraEnabled
        {
            get => Facade.InstManager.InstrumentCamera.Enabled;
            set
            {
                Facade.InstManager.InstrumentCamera.Enabled = value;
                RaisePropertyChanged(nameof(InstCameraEnabled));
            }
        }

        /// <summary>
        /// A new user action is created on every read, and it captures whatever GraphicsPane holds
        /// at that moment, including null before SetPane.
        /// </summary>
        public ICommand FitAll => new GraphicsFitAllUserAction(Facade, GraphicsPane);

        public ICommand FitSelected => new GraphicsFitSelectedUserAction(Facade, GraphicsPane);

        /// <summary>
        /// A null preset is ignored. When RelativeToWorkingFrame is set, the preset is aligned to
        /// the building's working frame; otherwise null is passed and no frame is applied.
        /// </summary>
        public ICommand SetPresetView => new DelegateCommand<PresetView?>(presetView =>
        {
            if (!presetView.HasValue) { return; }
            GraphicsPane.SetPresetView(presetView.Value,
                true,
            GraphicSettings.RelativeToWorkingFrame ? Facade.Building.Converter.WorkingFrame : null);
        });

        public ICommand SetCustomViewCommand => new DelegateCommand<SavedCameraView>((customView) =>
        {
            // Moves to the saved camera state with a 0.5 animation duration and cubic ease-in-out.
            GraphicsPane.SetCameraState(customView.CamState, 0.5, AnimationFunction.EaseInOutCubic);
        });

        public bool AreThereCustomSavedViews => Facade.SavedCameraViews.Any();

        /// <summary>
        /// AreThereCustomSavedViews only flips when the count moves between zero and one, so the
        /// change notice is skipped once there are two or more saved views.
        /// </summary>
        public void OnSavedViewsChanged()
        {
            if (Facade.SavedCameraViews.Count > 1)
            {
                return;
            }
            RaisePropertyChanged(nameof(AreThereCustomSavedViews));
        }

        public DisplayMode DisplayMode
        {
            get => GraphicSettings.DisplayMode;
            set
            {
                // The early return compares against the stored setting, so the pane is not updated
                // again and no notification is raised when the value is unchanged; the other
                // setting properties follow the same pattern.
                if (value == DisplayMode) { return; }
                GraphicSettings.DisplayMode = value;
                GraphicsPane.DisplayMode = value;
                RaisePropertyChanged(nameof(DisplayMode));
            }
        }

        public ICommand SetDisplayMode
        {
            get
            {
                return new DelegateCommand<DisplayMode>((displayMode =>
                {
                    // The command is given this view model and a display mode, and presumably ends
                    // up setting DisplayMode; running it through the command object keeps the
                    // change inside the command framework instead of setting the property
                    // directly.
                    var cmd = new SetDisplayModeCommand(Facade, displayMode, this);
                    cmd.Run();
                }));
            }
        }

        public Projection ProjectionMode
        {
            get => GraphicSettings.ProjectionMode;
            set
            {
                if (value == ProjectionMode) { return; }
                GraphicSettings.ProjectionMode = value;
                GraphicsPane.SetProjection(value);
                RaisePropertyChanged(nameof(ProjectionMode));
            }
        }

        public ICommand SetProjectionMode
        {
            get
            {
                return new DelegateCommand<Projection>((projectionMode =>
                {
                    var cmd = new SetGraphicProjectionModeCommand(Facade, projectionMode, this);
                    cmd.Run();
                }));
            }
        }

        public bool ShowAxisTriad
        {
            get => GraphicSettings.ShowAxisTriad;
            set
            {
                if (ShowAxisTriad == value) { return; }
                GraphicSettings.ShowAxisTriad = value;
                GraphicsPane.ShowAxisTriad = value;
                RaisePropertyChanged(nameof(ShowAxisTriad));
            }
        }

        /// <summary>
        /// This is only stored; SetPresetView reads it when it chooses the reference frame, so
        /// changing it has no effect on the current view.
        /// </summary>
        public bool RelativeToWorkingFrame
        {
            get => GraphicSettings.RelativeToWorkingFrame;
            set
            {
                if (value == RelativeToWorkingFrame) { return; }
                GraphicSettings.RelativeToWorkingFrame = value;
                RaisePropertyChanged(nameof(RelativeToWorkingFrame));
            }
        }

        public bool EyeDomeLightingEnabled
        {
            get => GraphicSettings.EyeDomeLightingEnabled;
            set
            {
                if (value == EyeDomeLightingEnabled) { return; }
                GraphicSettings.EyeDomeLightingEnabled = value;
                GraphicsPane.EyeDomeLightingEnabled = value;
                RaisePropertyChanged(nameof(EyeDomeLightingEnabled));
            }
        }

        public bool ShowFpsMeter
        {
            get => GraphicSettings.ShowFpsMeter;
            set
            {
                if (value == ShowFpsMeter) { return; }
                GraphicSettings.ShowFpsMeter = value;
                GraphicsPane.ShowFPSMeter = value;
                RaisePropertyChanged(nameof(ShowFpsMeter));
            }
        }

        public bool ShowProbes
        {
            get => GraphicSettings.ShowProbes;
            set
            {
                if (value == ShowProbes) { return; }
                GraphicSettings.ShowProbes = value;

                // Probes belong to instrument toys, so only those are redrawn. The request goes
                // through the facade rather than straight to this pane.
                var instToyVms = Facade.AllToyViewModels.OfType<IInstrumentToyViewModel>();
                Facade.RequestGraphicsUpdateForObjects(instToyVms);

                RaisePropertyChanged(nameof(ShowProbes));
            }
        }

        /// <summary>
        /// This is only stored; SetLabelLayoutRegion reads it to decide whether a region change
        /// needs a hard refresh.
        /// </summary>
        public bool AutoArrangeCallouts
        {
            get => GraphicSettings.AutoArrangeCallouts;
            set
            {
                if (value == AutoArrangeCallouts) { return; }
                GraphicSettings.AutoArrangeCallouts = value;
                RaisePropertyChanged(nameof(AutoArrangeCallouts));
            }
        }

        private ToggleCalloutAutoArrangeUserAction _toggleCalloutAutoArrangeUserAction;

        /// <summary>
        /// The user action is created on first read and reused after that, unlike the ICommand
        /// properties above, which create a new instance on each read.
        /// </summary>
        public ToggleCalloutAutoArrangeUserAction ToggleCalloutAutoArrangeUserAction => _toggleCalloutAutoArrangeUserAction ??
                                                                                        (_toggleCalloutAutoArrangeUserAction =
                                                                                            new ToggleCalloutAutoArrangeUserAction(Facade, this));

        public bool ShowCallouts
        {
            get => GraphicSettings.ShowCallouts;
            set
            {
                if (value == ShowCallouts) { return; }
                GraphicSettings.ShowCallouts = value;
                RaisePropertyChanged(nameof(ShowCallouts));
                // The notification is raised before the redraw here, and every toy is redrawn
                // because callouts can belong to any of them.
                GraphicsPane.UpdateGraphicsForObjects(Facade.AllToyViewModels, GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
            }
        }

        public bool DrawNormals
        {
            get => GraphicSettings.DrawNormals;
            set
            {
                if (value == DrawNormals) { return; }
                GraphicSettings.DrawNormals = value;
                RaisePropertyChanged(nameof(DrawNormals));

                // Only directional toys draw normals, so the redraw is limited to them.
                var directionalTVMs = Facade.AllToyViewModels.Where(tvm => tvm is IDirectionalToyViewModel);
                GraphicsPane.UpdateGraphicsForObjects(directionalTVMs, GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
            }
        }

        private ToggleDrawDirectionUserAction _toggleDrawNormalsUserAction;

        public ToggleDrawDirectionUserAction ToggleDrawNormalsUserAction
            => _toggleDrawNormalsUserAction ?? (_toggleDrawNormalsUserAction = new ToggleDrawDirectionUserAction(Facade, this));


        public bool DrawPointLabels
        {
            get => GraphicSettings.DrawPointLabels;
            set
            {
                if (value == DrawPointLabels) { return; }
                GraphicSettings.DrawPointLabels = value;
                RaisePropertyChanged(nameof(DrawPointLabels));

                // Point labels belong to point toys only, so only those are redrawn.
                var pointToys = Facade.AllToyViewModels.OfType<PointToyViewModel>();
                GraphicsPane.UpdateGraphicsForObjects(pointToys, GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
            }
        }

        private ToggleDrawPointLabelsUserAction _toggleDrawPointLabelsUserAction;

        public ToggleDrawPointLabelsUserAction ToggleDrawPointLabelsUserAction => _toggleDrawPointLabelsUserAction ??
                                                                                  (_toggleDrawPointLabelsUserAction =
                                                                                      new ToggleDrawPointLabelsUserAction(Facade, this));

        public bool EnableOrbitOperator
        {
            get => GraphicSettings.EnableOrbitOperator;
            set
            {
                // The same value is sent to the pane here and replayed by PushSettingsToPane. Note
                // that the GraphicSettings setter does not re-announce this property.
                if (value == EnableOrbitOperator) { return; }
                GraphicSettings.EnableOrbitOperator = value;
                GraphicsPane.EnableOrbitOperator = value;
                RaisePropertyChanged(nameof(EnableOrbitOperator));
            }
        }

        public ICommand RotateViewNinetyDegrees => new DelegateCommand(() =>
        {
            // Works on a copy of the current camera: its transform is combined with a fixed
            // NTransform(90, 0, 0) rotation through MultiplyRot, then the camera is rebuilt from
            // the product's translation, X axis and Y axis, and the rebuilt camera is set without
            // animation.
            var origCamState = GraphicsPane.GetCameraState();

            var xform = origCamState.GetCameraTransform();
            var changeXform = new NTransform(90, 0, 0);
            xform.MultiplyRot(xform, changeXform);
            var newCamState = CameraState.GetRepositionedCamera(origCamState,
                                                                 xform.GetTranslation(),
                                                                 xform.GetXAxis(),
                                                                xform.GetYAxis());
            GraphicsPane.SetCameraState(newCamState);
        });

        #endregion


        #region Label Layout
        /// <summary>
        /// Created in the constructor with this container and reset through ResetLayoutWrapper
        /// whenever settings are pushed to a pane.
        /// </summary>
        public readonly LabelLayoutWrapper LayoutWrapper;

        /// <summary>
        /// Starts as an empty rectangle and is only replaced by SetLabelLayoutRegion.
        /// </summary>
        public NRectangle LabelLayoutRegion { get; private set; } = new NRectangle();
        #endregion

        public IColorBarOverlay ColorBarOverlay
        {
            get => _colorBarOverlay;
            set
            {
                _colorBarOverlay = value;
                RaisePropertyChanged("ColorBarOverlay");
            }
        }

        public double Width { get; set; }

        public double Height { get; set; }


        /// <summary>
        /// Before SetPane the action is queued; after it, the action runs at once on the caller's
        /// thread. A null action is accepted in both cases and skipped when the queue runs.
        /// </summary>
        public void AddOnPaneCreatedAction(Action onCreated)
        {
            if (GraphicsPane is null)
            {
                _onPaneCreated.Add(onCreated);
            }
            else
            {
                onCreated?.Invoke();
            }
        }

        public void SetPane(IGraphicsPane gfxPane)
        {
            // The pane must be stored first, because the queued actions and every step below read
            // GraphicsPane.
            GraphicsPane = gfxPane;

            foreach (var action in _onPaneCreated.ToList()) // Enumerate a copy as actions can remove themselves
            {
                action?.Invoke();
            }
            _onPaneCreated.Clear();
            // Settings are pushed after the queued actions, so values stored in GraphicSettings
            // win over anything those actions set on the pane. This also resets the label layout
            // and forces a hard refresh.
            PushSettingsToPane();
            SetPaneColors();

            // A pane always starts with the default proximity; ComponentModeToggled switches it
            // later when component edit mode changes.
            GraphicsPane.SelectionProximityInInches = DefaultGraphicalSelectionProximityInInches;

            GraphicsPane.SetAxisTriadFrame(Facade.Building.Converter.WorkingFrame);
            // Subscriptions are made only now, so handlers that use GraphicsPane never run before
            // a pane exists.
            SubscribeToGraphicEvents();
        }

        /// <summary>
        /// Replays every stored setting onto the pane, including the saved camera state.
        /// GraphicsPane must already be set, because nothing here checks it for null.
        /// </summary>
        public void PushSettingsToPane()
        {
            GraphicsPane.DisplayMode = GraphicSettings.DisplayMode;
            GraphicsPane.SetProjection(GraphicSettings.ProjectionMode);
            GraphicsPane.ShowAxisTriad = GraphicSettings.ShowAxisTriad;
            GraphicsPane.EyeDomeLightingEnabled = GraphicSettings.EyeDomeLightingEnabled;
            GraphicsPane.ShowFPSMeter = GraphicSettings.ShowFpsMeter;
            GraphicsPane.EnableOrbitOperator = GraphicSettings.EnableOrbitOperator;
            GraphicsPane.SetCameraState(GraphicSettings.CameraState);
            ResetLayoutWrapper();
        }

        #region Label Layout

        public void ResetLayoutWrapper()
        {
            LayoutWrapper.Reset();
            // The layout wrapper is cleared first so that the forced refresh lays labels out again
            // from scratch.
            GraphicsPane.ForceHardRefresh(false);
        }

        public void SetLabelLayoutRegion(NRectangle newRegion)
        {
            LabelLayoutRegion = newRegion;
            // A new region only matters when callouts are auto-arranged, so in that case a hard
            // refresh is needed to reflow them into it.
            if (GraphicSettings.AutoArrangeCallouts)
            {
                GraphicsPane.ForceHardRefresh(false);
            }
        }

        #endregion

        #region Events

        private EventManagerWithParameter<GraphicsPaneEvent> _eventManager;

        /// <summary>
        /// Created lazily on first access. OnDispose uses the backing field with a null check, so a
        /// manager that was never used is not created just to be disposed.
        /// </summary>
        public EventManagerWithParameter<GraphicsPaneEvent> EventManager
        {
            get
            {
                if (_eventManager is null)
                {
                    _eventManager = new EventManagerWithParameter<GraphicsPaneEvent>(GraphicsPaneEvent.Dispose);
                }
                return _eventManager;
            }
        }

        #endregion

        #region IDispose Implementation

        protected override void OnDispose()
        {
            // The wrapper and event manager are released first, then the pane is removed from the
            // graphics pane manager, so the manager no longer holds this pane.
            LayoutWrapper?.Dispose();
            _eventManager?.Dispose();
            // GraphicsPane is still null here if SetPane was never called.
            if (GraphicsPane != null) Facade.GraphicsPaneMgr.RemovePane(GraphicsPane);
            _onPaneCreated.Clear();
            // Safe to call without a null check because the constructor always creates an overlay
            // and the GraphicSettings setter only ever swaps in a new one.
            ColorBarOverlay.Dispose();
            logger.Info($"Shutdown and removed graphics panel. ");
            // The subscriptions hold strong references to this view model, so disposing each token
            // is what unsubscribes it and lets the instance be collected. Tokens that were never
            // created, because SetPane never ran or unit tests skipped them, are null and skipped.
            _hoopsDumpRequestToken?.Dispose();
            _colorChangeCompleteToken?.Dispose();
            _mainWindowActivatedToken?.Dispose();
            _toggleHudToken?.Dispose();
            _componentModeToggledToken?.Dispose();
            _applicationReadyToken?.Dispose();

            base.OnDispose();
        }
        #endregion


        #region Subscriptions

        private IDisposable _hoopsDumpRequestToken;
        private IDisposable _colorChangeCompleteToken;
        private IDisposable _mainWindowActivatedToken;
        private IDisposable _toggleHudToken;
        private IDisposable _componentModeToggledToken;
        private IDisposable _applicationReadyToken;

        private void SubscribeToGraphicEvents()
        {
            if (!Globals.InUnitTest)
            {
                // The third Subscribe argument set to true keeps a strong reference to the handler
                // in Prism's event aggregator. The save dialog runs on the UI thread, and the dump
                // is only written when the user confirms a file name.
                _hoopsDumpRequestToken = Aggregator.GetEvent<HoopsRequestForDump>().Subscribe((ignore) =>
                {
                    var dumpFileLocation = IoC.GetInstance<ISaveFileService>();
                    dumpFileLocation.DefaultExt = ".hsf*";
                    dumpFileLocation.Filter = "Hoops Diagnostic File (*.hsf)|*.hsf";
                    if (dumpFileLocation.ShowDialog() == true)
                    {
                        GraphicsPane.DumpDiagnosticFile(dumpFileLocation.FileName);
                    }
                }, ThreadOption.UIThread, true);

                // Runs on the UI thread because it sets pane colors and redraws toys.
                _colorChangeCompleteToken = Aggregator.GetEvent<ColorThemeChangeComplete>().Subscribe(newColor =>
                {
                    SetPaneColors();

                    // For back in the layout view the background color
                    // will be the same as the color of items to be printed. 
                    // When the color theme has changed the graphics
                    // pane will need to be updated.
                    //
                    if (GraphicViewRole != GraphicViewRole.Drawing)
                    {
                        GraphicsPane.UpdateGraphicsForObjects(Facade.AllToyViewModels, GraphicsPaneUpdateLevels.UPDATELEVEL_NOT_SPECIFIED);
                    }
                }, ThreadOption.UIThread, true);
            }

            // Runs on a background thread. Key state is cleared whenever the main window is
            // activated, so keys released while another window had focus do not stay marked as
            // pressed.
            _mainWindowActivatedToken = Aggregator.GetEvent<MainWindowActivatedEvent>().Subscribe((val) =>
            {
                GraphicsKeyStateManager.ResetKeyState();
            }, ThreadOption.BackgroundThread, true);

            // Switches the pane's diagnostic overlay on or off as the event's value asks, on a
            // background thread.
            _toggleHudToken = Aggregator.GetEvent<HoopsToggleHudDisplay>().Subscribe(val =>
            {
                GraphicsPane.ShowDiagnostics = val;
            }, ThreadOption.BackgroundThread, true);

            // Subscribed with Prism's default thread and reference options, unlike the
            // subscriptions above.
            _componentModeToggledToken = Aggregator.GetEvent<ComponentModeToggled>().Subscribe(o =>
            {
                ComponentModeToggled();
            });

            // Register for this on app ready so graphics will draw 
            // when document is loading.
            //
            _applicationReadyToken = Notifier.RegisterAppEvent(AppProjectEvent.PostApplicationReady, OnAppReadyEvent);
        }

        /// <summary>
        /// Panes in Drawing and CrossSectionInLayout roles use the printing palette for background,
        /// edges and selection; the remaining colors are the same in every role.
        /// UpdateForColorTheme is called last so the pane applies all the colors at once.
        /// </summary>
        private void SetPaneColors()
        {
            var cfg = Injector.GetInstance<IColorThemeManager>();

            if (GraphicViewRole == GraphicViewRole.Drawing || GraphicViewRole == GraphicViewRole.CrossSectionInLayout)
            {
                GraphicsPane.BackgroundColor = cfg.Graphics3DBackgroundColorForPrinting;
                GraphicsPane.EdgeColor = cfg.Graphics3DEdgeColorForPrinting;
                GraphicsPane.SelectColor = cfg.Graphics3DSelectColorForPrinting;
            }
            else
            {
                GraphicsPane.BackgroundColor = cfg.Graphics3DBackgroundColor;
                GraphicsPane.EdgeColor = cfg.Graphics3DEdgeColor;
                GraphicsPane.SelectColor = cfg.Graphics3DSelectColor;
            }

            GraphicsPane.HighlightColor = cfg.Graphics3DHighlightColor;
            GraphicsPane.HighlectColor = cfg.Graphics3DHighlectColor;
            GraphicsPane.SelectionBoxFillColor = cfg.Graphics3DSelectionBoxFillColor;
            GraphicsPane.SelectionBoxOutlineColor = cfg.Graphics3DSelectionBoxOutlineColor;
            GraphicsPane.PMITextColor = cfg.Graphics3DPMITextColor;

            GraphicsPane.UpdateForColorTheme();
        }

        /// <summary>
        /// Forces a full hard refresh once the application is ready, so content loaded during
        /// startup is drawn.
        /// </summary>
        private async Task OnAppReadyEvent(object param)
        {
            GraphicsPane.ForceHardRefresh(true);
        }

        private void ComponentModeToggled()
        {
            // Example: while a component is being edited the pane gets 0.025 inches; when editing
            // ends it returns to 0.075 inches.
            var selProximity = ApplicationRuntimeState.Instance.InComponentEdit
                                   ? ComponentGraphicalSelectionProximityInInches
                                   : DefaultGraphicalSelectionProximityInInches;


            logger.Info($"SelectionProximityInInches = {selProximity}");
            GraphicsPane.SelectionProximityInInches = selProximity;
        }

        /// <summary>
        /// Read from the shared runtime state on each access rather than stored per pane.
        /// </summary>
        public double DisplayScaleFactor => ApplicationRuntimeState.Instance.DisplayScaleFactor;

        #endregion

        public void OnGraphicsPaneFilesDropped(IEnumerable<string> files)
        {
            // Dropped files are passed unfiltered to the project-file import service.
            var importInstance = Injector.GetInstance<IManageProjectFiles>();
            importInstance.ImportFiles(files);
        }

        /// <summary>
        /// Mouse-over is ignored while any mouse button is down. A hit whose toy has no building
        /// clears the hover text and does nothing else. In component edit mode the hit is also
        /// wrapped as a component selection, so prompting hears about the component rather than the
        /// whole toy.
        /// </summary>
        public void OnGraphicsPaneObjectMouseOver(SelectedObInfo selObInfo, MouseOverEventType mouseOverEventType, Ray selRay)
        {
            if (AnyMouseDown)
            {
                return;
            }

            var toy = (selObInfo?.Ob as IExposeToy)?.GetToy();
            if (toy?.GetBuilding() is null)
            {
                ApplicationRuntimeState.Instance.MouseOverFeatureText = null;
                return;
            }

            IComponentSelection compToy = null;

            if (ApplicationRuntimeState.Instance.InComponentEdit)
            {
                compToy = WrapComponentSelection(selObInfo, selRay);
            }

            var pm = Facade.PromptingManager;

            switch (mouseOverEventType)
            {
                case MouseOverEventType.Enter:
                    // Hover text is set on every Enter, but prompting is only told when a prompt
                    // is active.
                    ApplicationRuntimeState.Instance.MouseOverFeatureText = toy.GetPathDescription();

                    if (pm.PromptingActive)
                    {
                        if (compToy != null)
                        {
                            currentMouseOverComponentSelection = compToy;
                            pm.MouseEnter(compToy, SelectionSource.HoopsUserAction);
                        }
                        else
                        {
                            pm.MouseEnter(toy.GetViewModel(), SelectionSource.HoopsUserAction);
                        }
                    }

                    EventManager.Fire(GraphicsPaneEvent.OnMouseOver, selObInfo);
                    break;
                // Loiter only matters for component hits under an active prompt. If no component
                // is being tracked it acts as an Enter; if the component under the cursor has
                // changed it sends Leave for the old one and Enter for the new one; otherwise it
                // passes the loiter through.
                case MouseOverEventType.Loiter:
                    if (pm.PromptingActive && (compToy is not null))
                    {
                        if (currentMouseOverComponentSelection == null)
                        {
                            currentMouseOverComponentSelection = compToy;
                            pm.MouseEnter(compToy, SelectionSource.HoopsUserAction);
                        }
                        else if (!currentMouseOverComponentSelection.IsEqual(compToy))
                        {
                            pm.MouseLeave(currentMouseOverComponentSelection);
                            currentMouseOverComponentSelection = compToy;
                            pm.MouseEnter(compToy, SelectionSource.HoopsUserAction);
                        }
                        else
                        {
                            pm.MouseLoiter(compToy, SelectionSource.HoopsUserAction);
                        }
                    }
                    break;
                case MouseOverEventType.Leave:
                    // The tracked component is cleared before prompting is told, so the next
                    // Loiter starts fresh with an Enter.
                    ApplicationRuntimeState.Instance.MouseOverFeatureText = null;
                    currentMouseOverComponentSelection = null;

                    if (pm.PromptingActive)
                    {
                        if (compToy != null)
                        {
                            pm.MouseLeave(compToy);
                        }
                        else
                        {
                            pm.MouseLeave(toy.GetViewModel());
                        }
                    }

                    EventManager.Fire(GraphicsPaneEvent.OnMouseLeave, selObInfo);
                    break;
            }
        }

        /// <summary>
        /// Called by the pane as an async void handler. A right-click only asks for a context menu
        /// for the toy's first holder and never changes the selection, so the right-button branches
        /// in ProcessSelect are reached only from geometry selection.
        /// </summary>
        public async void OnGraphicsPaneObjectMouseSelect(SelectedObInfo selObInfo, GraphicalSelectionMethod selMethod, Ray selRay)
        {
            if (selMethod.RightButton)
            {
                var toy = (selObInfo.Ob as IExposeToy)?.GetToy();
                if (toy != null)
                {
                    EventManager.Fire(GraphicsPaneEvent.RequestContextMenu, toy.GetFirstHolderOfMe().GetViewModel());
                }
                return;
            }

            // A cloud click can report several candidate points; these are narrowed to the single
            // best point along the ray before selection, and the narrowed result is written back
            // into the info object.
            if (selObInfo is SelectedObCloudPointsInfo cloudInfo)
            {
                var selector = new CloudSelection((cloudInfo.Ob as IExposeToy)?.GetToy() as CloudToy, cloudInfo.PointIndices.ToList(), cloudInfo.Points.ToList(), selRay);
                selector.ReduceToBestPoint();
                cloudInfo.Points = selector.SelectedPoints;
                cloudInfo.PointIndices = selector.SelectedIndicies;
            }

            await ProcessSelect(new List<SelectedObInfo> { selObInfo }, selMethod, selRay, false);
        }

        public async void OnGraphicsPaneObjectsGeomSelect(List<SelectedObInfo> selObInfoList, GraphicalSelectionMethod selMethod, Ray selRay)
        {
            // When the active prompt step is a selection step that accepts only one item, an area
            // or polygon selection is dropped completely, before the completion event is
            // published.
            if (Facade.PromptingManager.ActivePrompt?.CurrentStep is SelectionStep step)
            {
                if (!step.AllowMultipleSelection) { return; }
            }

            GarsaliaLightVmBase.Aggregator.GetEvent<PolySelectCompleted>().Publish(null);
            await ProcessSelect(selObInfoList, selMethod, selRay, true);
        }

        public void OnGraphicsPanePolySelectPointAdded(WindowPos ptLoc)
        {
            GarsaliaLightVmBase.Aggregator.GetEvent<PolySelectPointAdded>().Publish(null);
        }

        /// <summary>
        /// Only physical toy view models react to drags; the drag, with its index and start and end
        /// world positions, goes to the toy's label manager.
        /// </summary>
        public void OnGraphicsPaneObjectDrag(object ob, int obIdx, NVector startPosWorld, NVector endPosWorld, Ray selRay)
        {
            if (ob is IPhysicalToyViewModel physToyVm)
            {
                physToyVm.LabelManager.DragEvent(obIdx, startPosWorld, endPosWorld, selRay);
            }
        }

        /// <summary>
        /// Only callout view models react; the pane's leader-line visibility is stored as a
        /// graphics visibility override.
        /// </summary>
        public void OnGraphicsCalloutLeaderLineVisibilityToggle(object calloutUserDataObj, bool visible)
        {
            if (calloutUserDataObj is CalloutToyViewModelBase calloutVm)
            {
                calloutVm.GraphicsVisibilityOverride = visible;
            }
        }

        public void OnGraphicsCameraChanged()
        {
            // Listeners run on a thread-pool thread and are not awaited, so the pane's camera
            // callback returns at once; handlers must not assume they are on the UI thread.
            Task.Run(() =>
            {
                EventManager.Fire(GraphicsPaneEvent.CameraChanged, null);
            });
        }

        public bool IsKeyPressed(object key, bool exclusive)
        {
            return GraphicsKeyStateManager.IsKeyPressed(_keyboardHelper.ToKey(key), exclusive);
        }

        #region Select

        /// <summary>
        /// Actual entity is selected. Source is user interface click, but not required to be.
        /// </summary>
        private async Task ProcessSelect(List<SelectedObInfo> selObInfoList, GraphicalSelectionMethod selMethod,
                                                    Ray selRay, bool fromGeomSelect = false)
        {
            // Processing order: a click on empty space with the left button clears the selection;
            // in component edit mode component hits go to component selection; otherwise each toy
            // hit is mapped to its first holder's view model, then Alt removes, a left-click on an
            // already selected item toggles it off, a right-click on an unselected item replaces
            // the selection, and anything else is added.
            if (selObInfoList is null)
            {
                return;
            }

            logger.Debug("ProcessSelect1");
            try
            {
                // All() is true for an empty list too, so an empty left-button selection also
                // deselects everything.
                if (selObInfoList.All(s => s.Ob is null) &&
                   selMethod.LeftButton)
                {
                    logger.Debug("ProcessSelect2");
                    await Facade.SelectionManager.DeselectAll(SelectionSource.HoopsUserAction);
                    logger.Debug("ProcessSelect3");
                    return;
                }

                logger.Debug("ProcessSelect4");

                // 0. See if we are trying to select specific components.
                //

                var toySelObInfos = new List<SelectedObInfo>(selObInfoList);

                // Component hits are taken out of toySelObInfos, so only toys that could not be
                // wrapped as components go on to the ordinary selection steps.
                if (ApplicationRuntimeState.Instance.InComponentEdit
                    && (selMethod.LeftButton || fromGeomSelect))
                {
                    logger.Debug("ProcessSelect5");
                    var componentSels = new List<IComponentSelection>();
                    foreach (var toyOb in selObInfoList)
                    {
                        var componentSel = WrapComponentSelection(toyOb, selRay);
                        if (componentSel != null)
                        {
                            componentSels.Add(componentSel);
                            _ = toySelObInfos.Remove(toyOb);
                        }
                    }
                    logger.Debug("ProcessSelect6");
                    if (componentSels.Any())
                    {
                        if (selMethod.AltKey)
                        {
                            Facade.SelectionManager.RemoveFromComponentSelection(componentSels);
                        }
                        else
                        {
                            logger.Debug("ProcessSelect7");
                            if (fromGeomSelect)
                            {
                                // Multiple selections.
                                Facade.SelectionManager.AddToComponentSelection(componentSels, SelectionSource.HoopsUserAction);
                            }
                            else
                            {
                                // Single selection. If this is the only component in the selection and is already selected 
                                // we toggle from selected to non and visa viversa
                                if (Facade.SelectionManager.CurrentComponentSelection.Any(c => c.IsEqual(componentSels[0])))
                                {
                                    Facade.SelectionManager.RemoveFromComponentSelection(componentSels);
                                }
                                else
                                {
                                    Facade.SelectionManager.AddToComponentSelection(componentSels, SelectionSource.HoopsUserAction);
                                }
                            }
                        }
                    }
                }

                // If we have selected components, we are done.
                if (ApplicationRuntimeState.Instance.InComponentEdit
                    && !Facade.PromptingManager.PromptingActive)
                {
                    return;
                }

                logger.Debug("ProcessSelect8");

                // 1. Process the selection and make it something that can be processed in code (IDataTreeNodes).
                //
                var componentSelection = toySelObInfos.Select(ob => (ob.Ob as IExposeToy)?.GetToy()?.GetFirstHolderOfMe()?.GetViewModel(Facade)).Where(r => r is not null).Cast<IDataTreeNode>().ToList();

                logger.Debug("ProcessSelect9");

                if (!componentSelection.Any())
                {
                    return;
                }

                logger.Debug("ProcessSelect10");

                if (selMethod.AltKey)
                {
                    logger.Debug("ProcessSelect11");
                    await Facade.SelectionManager.RemoveFromSelection(componentSelection, SelectionSource.HoopsUserAction);
                    logger.Debug("ProcessSelect12");
                    return;
                }

                // Example: a single left-click on an item that is already selected removes just
                // that item and returns, so repeated clicks toggle it. An area selection skips
                // this and always adds.
                if (!fromGeomSelect && componentSelection[0].IsSelected)
                {
                    if (selMethod.LeftButton)
                    {
                        await Facade.SelectionManager.RemoveFromSelection(componentSelection[0], SelectionSource.HoopsUserAction);
                        return;
                    }
                }

                logger.Debug("ProcessSelect13");

                // Reached only from geometry selection: a right-button selection whose first item
                // is not selected replaces the whole selection with that item.
                if (selMethod.RightButton && !componentSelection[0].IsSelected)
                {
                    await Facade.SelectionManager.SetSelection(componentSelection[0], SelectionSource.HoopsUserAction);
                    return;
                }

                // 2. Add everything in componentSelection to the selection (or toggle if just one item is in the there).
                //
                await Facade.SelectionManager.AddToSelection(componentSelection, SelectionSource.HoopsUserAction);
            }
            catch (Exception ex)
            {
                // Callers are async void UI handlers, so the failure is logged here, not rethrown.
                logger.Error("ProcessSelect failed", ex);
            }
        }

        /// <summary>
        /// Returns null for toys with no component-level selection, and for a CAD toy whose hit
        /// carries no CAD model info, so callers treat those as ordinary toy hits. A null info or
        /// toy matches none of the type cases and falls to default.
        /// </summary>
        private static IComponentSelection WrapComponentSelection(SelectedObInfo info, Ray selRay)
        {
            var toy = (info?.Ob as IExposeToy)?.GetToy();

            switch (toy)
            {
                case CloudToy ct:
                    {
                        // Point indices and points are passed only when the hit carries cloud
                        // point data; otherwise both are null.
                        return new CloudSelection(ct, info is SelectedObCloudPointsInfo cv ? cv.PointIndices.ToList() : null, info is SelectedObCloudPointsInfo ic ? ic.Points.ToList() : null, selRay);
                    }
                // A mesh toy is wrapped only with mesh hit info, using the single selected vertex
                // and its index, each turned into a one-item list.
                case MeshToy mt when info is SelectedObMeshInfo s:
                    {
                        return new MeshSelection(mt, s.SelectedVertexIndex.YieldList(), s.SelectedVertex.YieldList(), selRay);
                    }
                case VectorGroupToy vgt:
                    {
                        // Vector groups and cross-section cuts use the hit's Index as the single
                        // selected element, converted to ulong.
                        return new VectorSelection(vgt, new List<ulong> { (ulong)info.Index }, selRay);
                    }
                case CADToy ct:
                    if (info is SelectedObCADModelInfo cadInfo)
                    {
                        return new CadComponentSelection(ct, selRay, cadInfo);
                    }

                    break;
                case CrossSectionCutToy ccst:
                    {
                        return new CrossSectionCutToySplineSelection(ccst, new List<ulong> { (ulong)info.Index }, selRay);
                    }
                default:
                    return null;
            }
            return null;
        }

        #endregion Select
    }
}
