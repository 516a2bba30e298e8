/*
 * Prompts for the cloud point that matches the CAD reference point just picked and stores it in
 * the shared guide-point view model. It then hands control back to the CAD-point step for the next
 * pair. On begin it restricts the alignment to helper points and lets pending building work settle
 * before graphics resume.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.PopupViews;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddCloudPointForCloudToCADStep : SelectionStep
    {
        private readonly ICloudToCADGuidepointViewModel _viewModel;
        private bool _pointHasBeenSelected;

        public AddCloudPointForCloudToCADStep(ICloudToCADGuidepointViewModel viewModel) : base(() => Strings.Select_a_cloud_point_corresponding_to_the_reference_point__Enter_when_done_)
        {
            _viewModel = viewModel;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddCloudPointForCloudToCADStep(_viewModel);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CloudComponent;

        protected override async Task OnBegin()
        {
            await base.OnBegin().ConfigureAwait(true);
            ((AlignmentCloudToCADOrMesh)_viewModel.Alignment.Behavior).TypedSettings.OnlyPerformHelperPointsAlignment = true;
            // The sweep is awaited, then the change queue, and only after both does redrawing
            // resume.
            await Facade.DemandDirtSweep().ConfigureAwait(false);
            await Facade.WaitForBuildingChangeQueueToCatchUp().ConfigureAwait(false);
            Facade.GraphicsPaneMgr.ResumeGraphicalUpdates();
        }

        protected override bool IsSelectable(CloudSelection candidate)
        {
            // Any cloud point is accepted. This step applies no filter of its own beyond the
            // CloudComponent mode.
            return true;
        }

        protected override void OnUndo()
        {
            if (_pointHasBeenSelected)
            {
                _viewModel.RemoveLastSelectedCloudPoint();
                _pointHasBeenSelected = false;
            }
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource source)
        {
            _pointHasBeenSelected = true;
            // Only the first selection is used. The view model call is awaited before the next
            // step is returned.
            var selection = selectedObjects.Cast<CloudSelection>().First();
            await _viewModel.AddSelectedCloudPoint(selection).ConfigureAwait(false);
            
            // Control returns to the CAD-point step, which completes one CAD/cloud pair.
            return new AddCADPointForCloudToCADStep(_viewModel) { IsCopy = true }.Yield();
        }
    }
}
