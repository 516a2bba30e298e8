/*
 * Drives a guided alignment between a CAD model and point clouds, where the user alternates
 * between picking a CAD point and a matching cloud point. Initialize builds three panes (CAD,
 * cloud and preview); each is filtered to its own objects and gets an autoscaled camera once the
 * pane exists. CADPaneActive tracks which pane expects the next pick and flips after every add or
 * remove. Each cloud pick runs an alignment command against the latest CAD pick and moves the
 * cloud camera by the delta that command reports. Removing the pick moves the camera back.
 */
using GARSALIA.GraphicsPanes;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using GARSALIA.Graphics;
using System.Composition;
using System.Threading.Tasks;
using System.Linq;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.PopupViews;
using UI.Interfaces.UI;
using UI.Interfaces.Managers;
using UI.BusinessLogic.GraphicOperators;
using UI.BusinessLogic.Commands;
using GARSALIA.Core;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.Base;

namespace UI.Graphics3D.ViewModels
{
    [Export(typeof(ICloudToCADGuidepointViewModel))]
    public class CloudToCADGuidepointViewModel : PaneViewModelBase, ICloudToCADGuidepointViewModel
    {
        public List<ICadComponentSelection> SelectedCADMarkers { get; set; } = new List<ICadComponentSelection>();

        public List<ICloudSelection> SelectedCloudPoints { get; set; } = new List<ICloudSelection>();
        /// <summary>
        /// Holds the command from the most recent cloud pick; RemoveLastSelectedCloudPoint reads
        /// its AppliedDeltaTransform, so a cloud pick must have been added before one is removed.
        /// </summary>
        private PerformCloudToCadGuidepointAlignmentBuckCommand _buckCmd;
        private List<object> _cadViewFilter;
        private List<object> _cloudViewFilter;

        public IGraphicsPaneViewModel CADPaneViewModel { get; set; }

        public IGraphicsPaneViewModel CloudPaneViewModel { get; set; }

        public IGraphicsPaneViewModel PreviewPaneViewModel { get; set; }

        public bool CADPaneActive { get; set; }

        public CADToy CADToy { get; set; }

        public List<CloudToy> Clouds { get; set; }

        public Alignment Alignment { get; set; }

        public LocationOnCADMarker HoverCadMarker { get; private set; }

        public CloudToCADGuidepointViewModel(IFacade facade)
            : base(facade, false, false, false)
        {
        }

        public void Initialize(CADToy cad, List<CloudToy> clouds, Alignment alignment)
        {
            CADToy = cad;
            Clouds = clouds;
            Alignment = alignment;
            // The marker must exist before CreateViewFilters runs, because the CAD filter captures
            // this exact instance.
            HoverCadMarker = new LocationOnCADMarker();
            CreateViewFilters();
            CADPaneViewModel = new GraphicsPaneViewModel(Facade, true, GraphicViewRole.MetrologyGraphicsView, new GraphicSettings(DisplayMode.ShadedWithEdges, Projection.Perspective));
            // Pane setup is deferred until the pane exists, because the initializers need
            // GraphicsPane and compare it against all three pane view models.
            CADPaneViewModel.AddOnPaneCreatedAction(() => InitializeCADGraphicsPane(CADPaneViewModel.GraphicsPane));
            CloudPaneViewModel = new GraphicsPaneViewModel(Facade, true, GraphicViewRole.MetrologyGraphicsView, new GraphicSettings(DisplayMode.ShadedWithEdges, Projection.Perspective));
            CloudPaneViewModel.AddOnPaneCreatedAction(() => InitializeCloudGraphicsPane(CloudPaneViewModel.GraphicsPane));
            PreviewPaneViewModel = new GraphicsPaneViewModel(Facade, true, GraphicViewRole.Preview, new GraphicSettings(DisplayMode.ShadedWithEdges, Projection.Perspective));
            PreviewPaneViewModel.AddOnPaneCreatedAction(() => InitializePreviewGraphicsPane(PreviewPaneViewModel.GraphicsPane));
            CADPaneActive = true;
            RaisePropertyChanged(() => CADPaneViewModel);
            RaisePropertyChanged(() => CloudPaneViewModel);
            RaisePropertyChanged(() => PreviewPaneViewModel);
            RaisePropertyChanged(() => CADPaneActive);
        }

        public async Task AddSelectedCloudPoint(ICloudSelection selection)
        {
            // Blocks further input in the cloud pane while the alignment runs and the camera
            // moves; input is turned back on once the camera has been repositioned.
            CloudPaneViewModel.GraphicsPane.EnableOperators = false;
            selection.ReduceToBestPoint();
            SelectedCloudPoints.Add(selection);
            // Redraws this view model, which is part of each pane's filter, so that the new pick
            // is shown.
            CloudPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            CloudPaneViewModel.GraphicsPane.WaitForQueueToCatchUp();
            // Paired with ResumeGraphicalUpdates after the building change queue has caught up, so
            // the intermediate states are not drawn.
            Facade.GraphicsPaneMgr.PauseGraphicalUpdates();

            // Pairs this cloud pick with the latest CAD pick, so a CAD point must already be
            // selected; Last throws InvalidOperationException on an empty list.
            _buckCmd = new PerformCloudToCadGuidepointAlignmentBuckCommand(Facade, selection.CloudToy.GetSoleInstrument(), SelectedCADMarkers.Last(), selection,
                Alignment.GetHelperInputBucketOrAdd().GetFirstHolderOfMe());
            await _buckCmd.Run();

            await Facade.DemandDirtSweep();

            CameraState cloudCamera = CloudPaneViewModel.GraphicsPane.GetCameraState();
            // Composes the command's applied delta with the current camera transform, so the
            // camera is moved by the same delta that the command reports applying.
            NScalingTransform cloudCorrectionalTransform = _buckCmd.AppliedDeltaTransform * cloudCamera.GetCameraTransform();

            CloudPaneViewModel.GraphicsPane.SetCameraState(CameraState.GetRepositionedCamera(cloudCamera, cloudCorrectionalTransform.GetTranslation(),
                cloudCorrectionalTransform.GetXAxis(), cloudCorrectionalTransform.GetYAxis()));
            CloudPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList());

            CloudPaneViewModel.GraphicsPane.EnableOperators = true;

            await Facade.WaitForBuildingChangeQueueToCatchUp();
            Facade.GraphicsPaneMgr.ResumeGraphicalUpdates();

            // The next pick is expected in the CAD pane.
            CADPaneActive = true;
            RaisePropertyChanged(() => CADPaneActive);
        }

        public void RemoveLastSelectedCloudPoint()
        {
            // Drops the newest cloud pick; RemoveAt throws ArgumentOutOfRangeException when the
            // list is empty.
            SelectedCloudPoints.RemoveAt(SelectedCloudPoints.Count - 1);
            CloudPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            CloudPaneViewModel.GraphicsPane.WaitForQueueToCatchUp();
            // This pause is matched by the resume once the camera has been moved back.
            Facade.GraphicsPaneMgr.PauseGraphicalUpdates();

            CameraState cloudCamera = CloudPaneViewModel.GraphicsPane.GetCameraState();
            // Applies the ! of the last command's delta to the camera transform, which moves the
            // camera back from where the add step put it.
            NScalingTransform cloudCorrectionalTransform = !_buckCmd.AppliedDeltaTransform * cloudCamera.GetCameraTransform();

            CloudPaneViewModel.GraphicsPane.SetCameraState(CameraState.GetRepositionedCamera(cloudCamera, cloudCorrectionalTransform.GetTranslation(),
                cloudCorrectionalTransform.GetXAxis(), cloudCorrectionalTransform.GetYAxis()));
            Facade.GraphicsPaneMgr.ResumeGraphicalUpdates();

            // Focus returns to the cloud pane, because the latest CAD pick now has no cloud
            // partner.
            CADPaneActive = false;
            RaisePropertyChanged(() => CADPaneActive);
        }

        public void AddSelectedCADPoint(ICadComponentSelection cadSelection)
        {
            // A CAD pick always hands the next pick to the cloud pane, so the picks alternate
            // between CAD and cloud.
            SelectedCADMarkers.Add(cadSelection);
            CADPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            CADPaneActive = false;
            RaisePropertyChanged(() => CADPaneActive);
        }

        public void RemoveLastSelectedCADPoint()
        {
            SelectedCADMarkers.RemoveAt(SelectedCADMarkers.Count - 1);
            CADPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            CADPaneActive = true;
            RaisePropertyChanged(() => CADPaneActive);
        }

        public LocationOnCADMarker UpdateCADHoverMarker(ICadComponentSelection cadSelection)
        {
            // Copies the generated fields into the shared HoverCadMarker instead of replacing it,
            // because the CAD pane's filter holds that instance.
            LocationOnCADMarker cadMarker = Facade.CadHelper.GenerateCadMarker(cadSelection, CadExtractionMode.CadSurfacePoints, CadLocationType.Point);
            HoverCadMarker.CadInfo = cadMarker.CadInfo;
            HoverCadMarker.Normal = cadMarker.Normal;
            HoverCadMarker.Pt = cadMarker.Pt;
            HoverCadMarker.ShowOnMouseOver = true;
            HoverCadMarker.Type = CadLocationType.Point;
            return HoverCadMarker;
        }

        private void CreateViewFilters()
        {
            _cloudViewFilter = new List<object>();
            // The cloud pane shows the view model of each cloud plus this view model, whose
            // graphics carry the picks.
            _cloudViewFilter.AddRange(Clouds.Select(ct => Facade.ViewModelForToy(ct)));
            _cloudViewFilter.Add(this);

            // The CAD pane shows the CAD model, the hover marker and this view model.
            _cadViewFilter = new List<object> { Facade.ViewModelForToy(CADToy), HoverCadMarker, this };
        }

        private void InitializeCloudGraphicsPane(IGraphicsPane graphicsPane)
        {
            InitializeCamera(graphicsPane, _cloudViewFilter);

            graphicsPane.MouseOverSelectionModeFeatures = new SelectionModeFeatures
            {
                Enabled = true,
                PointSelection = true,
                CloudSelectionReturnIndividualPoints = false,
                GeomExtract = true,

                GeomExtractSlotSearch = false,
                OnFaceSelectionExtractClosestEdgePoint = false,
                SelectedPointAndNormalOnCADModelUseExactGeometry = false,
                OnlySelectDraggableEntities = false,
                MeshGetClosestVertex = false,
                IgnoreCADEdges = false
            };
        }

        private void InitializeCADGraphicsPane(IGraphicsPane graphicsPane)
        {
            InitializeCamera(graphicsPane, _cadViewFilter);

            graphicsPane.MouseOverSelectionModeFeatures = new SelectionModeFeatures
            {
                Enabled = true,
                PointSelection = true,
                CloudSelectionReturnIndividualPoints = false,
                GeomExtract = true,

                GeomExtractSlotSearch = false,
                OnFaceSelectionExtractClosestEdgePoint = false,
                SelectedPointAndNormalOnCADModelUseExactGeometry = false,
                OnlySelectDraggableEntities = false,
                MeshGetClosestVertex = false,
                IgnoreCADEdges = false
            };
        }

        private void InitializePreviewGraphicsPane(IGraphicsPane graphicsPane)
        {
            List<object> filter = new List<object>();
            filter.AddRange(_cadViewFilter);
            filter.AddRange(_cloudViewFilter);
            // The preview shows only the CAD and cloud models. RemoveAll is used because this view
            // model appears in both filters; the hover marker appears only once, so Remove is
            // enough.
            filter.RemoveAll(v => v == this);
            filter.Remove(HoverCadMarker);

            InitializeCamera(graphicsPane, filter);
        }

        private void InitializeCamera(IGraphicsPane graphicsPane, IReadOnlyCollection<object> objects)
        {
            graphicsPane.SetObjectFilter(objects);
            // Every pane looks along the main view's viewing direction with its up vector,
            // autoscaled to fit that pane's own objects.
            var cameraState = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.GetCameraState();
            var view = (cameraState.Target - cameraState.Position).ToUnitVector();
            CameraState camera = graphicsPane.GetAutoscaledCamera(view, cameraState.UpVector, objects);

            // Reference comparison decides which pane's settings receive the camera; any pane that
            // is neither the CAD nor the cloud pane is treated as the preview.
            if (CADPaneViewModel.GraphicsPane == graphicsPane)
            {
                CADPaneViewModel.GraphicSettings.CameraState = camera;
            }
            else if (CloudPaneViewModel.GraphicsPane == graphicsPane)
            {
                CloudPaneViewModel.GraphicSettings.CameraState = camera;
            }
            else
            {
                PreviewPaneViewModel.GraphicSettings.CameraState = camera;
            }
        }
    }
}
