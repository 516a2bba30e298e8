/*
 * Drives a pick-by-pick alignment between two point clouds shown in side-by-side panes. Each
 * pane's settings are built from the main view's settings, and each pane is filtered to its cloud
 * bundle plus this view model, with an autoscaled camera. FirstPaneActive alternates the picks
 * between the panes. FinalizeAlignment asks for a tolerance, pairs the picks and runs the
 * cloud-to-cloud alignment command, then closes the transient pane whether or not the dialog was
 * cancelled.
 */
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using Strings = UI.Localization.Strings;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using GARSALIA.Graphics;
using UI.Interfaces.Data;
using System.Composition;
using UI.Interfaces.Graphics;
using GARSALIA.Fitting;
using UI.Localization;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels;
using GARSALIA.Data.Framework;
using System.Threading.Tasks;
using System.Linq;
using UI.Interfaces.PopupViews;
using UI.Interfaces.UI;
using UI.Interfaces.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic;

namespace UI.Graphics3D.ViewModels
{
    [Export(typeof(ICloudToCloudViewModel))]
    public class CloudToCloudViewModel : PaneViewModelBase, ICloudToCloudViewModel
    {
        public CloudToCloudViewModel(IFacade facade)
            : base(facade, false, false, false)
        {
            // The cast requires the main view's settings to be the concrete GraphicSettings type;
            // any other implementation throws InvalidCastException.
            GraphicSettings firstPaneSettings = new GraphicSettings((GraphicSettings)Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicSettings);
            FirstPaneViewModel = new GraphicsPaneViewModel(Facade, true, GraphicViewRole.MetrologyGraphicsView, firstPaneSettings);
            GraphicSettings graphicSettings = new GraphicSettings((GraphicSettings)Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicSettings);
            SecondPaneViewModel = new GraphicsPaneViewModel(Facade, true, GraphicViewRole.MetrologyGraphicsView, graphicSettings);
        }

        public List<ICloudSelection> Cloud1SelectedPoints { get; set; } = new List<ICloudSelection>();

        public List<ICloudSelection> Cloud2SelectedPoints { get; set; } = new List<ICloudSelection>();

        public IGraphicsPaneViewModel FirstPaneViewModel { get; set; }

        public IGraphicsPaneViewModel SecondPaneViewModel { get; set; }

        public bool FirstPaneActive { get; set; }

        public CloudBundle CloudBundle1 { get; set; }

        public CloudBundle CloudBundle2 { get; set; }

        public void Initialize(CloudBundle cloud1, CloudBundle cloud2)
        {
            CloudBundle1 = cloud1;
            CloudBundle2 = cloud2;
            FirstPaneViewModel.AddOnPaneCreatedAction(() => InitializeGraphicsPane(FirstPaneViewModel.GraphicsPane, CloudBundle1));
            SecondPaneViewModel.AddOnPaneCreatedAction(() => InitializeGraphicsPane(SecondPaneViewModel.GraphicsPane, CloudBundle2));
            // Picking starts in the first pane.
            FirstPaneActive = true;
            RaisePropertyChanged(() => FirstPaneViewModel);
            RaisePropertyChanged(() => SecondPaneViewModel);
            RaisePropertyChanged(() => FirstPaneActive);
        }

        public void AddSelectedCloudPoint(ICloudSelection selection)
        {
            selection.ReduceToBestPoint();

            // The pick goes to the list of the active pane, and the toggle below makes the panes
            // alternate: first, second, first, and so on.
            if (FirstPaneActive)
            {
                Cloud1SelectedPoints.Add(selection);
                FirstPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            }
            else
            {
                Cloud2SelectedPoints.Add(selection);
                SecondPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            }

            FirstPaneActive = !FirstPaneActive;
            RaisePropertyChanged(() => FirstPaneActive);
        }

        public void RemoveLastSelectedCloudPoint()
        {
            // Because every add flips the flag, the newest pick lies in the pane that is not
            // active. For example, after picks F1, S1 and F2 the flag is false, so this removes F2
            // from the first list and sets the flag back to true.
            if (FirstPaneActive)
            {
                Cloud2SelectedPoints.RemoveAt(Cloud2SelectedPoints.Count - 1);
                SecondPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            }
            else
            {
                Cloud1SelectedPoints.RemoveAt(Cloud1SelectedPoints.Count - 1);
                FirstPaneViewModel.GraphicsPane.UpdateGraphicsForObjects(this.Yield().ToList()); //For a Single object/Scene
            }

            FirstPaneActive = !FirstPaneActive;
            RaisePropertyChanged(() => FirstPaneActive);
        }

        public string GeneratePromptContentForStep()
        {
            // The prompt number is the count of completed pairs plus one. For example, after F1,
            // S1 and F2 the second list holds 1, so both panes prompt for point 2.
            return string.Format(FirstPaneActive ? Strings.PickFixedCloudAlignmentPointNPrompt : Strings.PickMovingCloudAlignmentPointNPrompt, Cloud2SelectedPoints.Count + 1);
        }

        public async Task FinalizeAlignment()
        {
            var editToleranceVm = new CloudFitSettingsViewModel();
            await editToleranceVm.Show();
            // Any result other than Cancel runs the alignment; the pane is closed in both cases.
            if (editToleranceVm.DialogResult != UI.Interfaces.Dialogs.DialogButton.Cancel)
            {
                AlignCloudToCloudCommand alignCmd = new AlignCloudToCloudCommand(Facade, CloudBundle1, CloudBundle2, MakBestFitPoints(), editToleranceVm.Tolerance);
                await alignCmd.Run();
            }
            Injector.GetInstance<IWorkspaceManager>().CloseTransientPane(this);
        }

        private void InitializeGraphicsPane(IGraphicsPane pane, CloudBundle cloudBundle)
        {
            List<object> viewFilter = new List<object>();

            // A voxel-reduced cloud is used when the bundle has one; otherwise every raw scan pass
            // is shown.
            CloudToy voxelCloud = cloudBundle.GetVoxelReducedCloud();
            if (voxelCloud != null)
                viewFilter.Add(Facade.ViewModelForToy(voxelCloud));
            else
                viewFilter.AddRange(cloudBundle.GetRawScanPasses(true).Select(ct => Facade.ViewModelForToy(ct)));

            viewFilter.Add(this);
            pane.SetObjectFilter(viewFilter);
            var cameraState = Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.GetCameraState();
            var view = (cameraState.Target - cameraState.Position).ToUnitVector();
            CameraState camera = pane.GetAutoscaledCamera(view, cameraState.UpVector, viewFilter);

            // Reference comparison chooses the settings to update; any pane that is not the first
            // pane is treated as the second.
            if (FirstPaneViewModel.GraphicsPane == pane)
                FirstPaneViewModel.GraphicSettings.CameraState = camera;
            else
                SecondPaneViewModel.GraphicSettings.CameraState = camera;

            pane.MouseOverSelectionModeFeatures = new SelectionModeFeatures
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

        private List<BestFitPoint> MakBestFitPoints()
        {
            var points = new List<BestFitPoint>();
            // Uses only complete pairs, so an unpaired last fixed pick is ignored;
            // only the first world point of each selection is used.
            for (int i = 0; i < Cloud1SelectedPoints.Count && i < Cloud2SelectedPoints.Count; i++)
            {
                points.Add(new BestFitPoint(Cloud1SelectedPoints[i].SelectedPointsInWorld[0].ToNVector(), Cloud2SelectedPoints[i].SelectedPointsInWorld[0].ToNVector()));
            }

            return points;
        }
    }
}
