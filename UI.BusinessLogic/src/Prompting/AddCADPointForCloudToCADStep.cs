/*
 * Prompts for a reference point on a CAD face or polygonal body and passes it to the shared
 * cloud-to-CAD guide-point view model. After each pick it returns the cloud-point step, and that
 * step returns this one, so picks alternate between CAD and cloud. Hover feedback comes from the
 * view model's marker instead of point selection. Each instance undoes only the CAD point that it
 * added itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Graphics;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.PopupViews;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class AddCADPointForCloudToCADStep : SelectionStep
    {
        private readonly ICloudToCADGuidepointViewModel _viewModel;
        private bool _pointHasBeenSelected;

        public AddCADPointForCloudToCADStep(ICloudToCADGuidepointViewModel viewModel) : base(() => Strings.Pick_a_reference_point_on_the_surface)
        {
            _viewModel = viewModel;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddCADPointForCloudToCADStep(_viewModel);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CADComponent;

        public override SelectionModeFeatures MouseOverSelectionFeatures
        {

            get
            {
                var features = base.MouseOverSelectionFeatures;
                // Point selection is switched off for hover, so the object returned by
                // OnMouseEnter and OnMouseLoiter is the only feedback.
                features.PointSelection = false;
                return features;
            }
        }

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var features = base.MouseClickSelectionFeatures;
                features.PointSelection = false;
                // The click asks for the picked point and normal to come from exact model
                // geometry. Point selection stays off, as it does on hover.
                features.SelectedPointAndNormalOnCADModelUseExactGeometry = true;
                return features;
            }
        }

        protected override async Task OnBegin()
        {
            await base.OnBegin().ConfigureAwait(true);
            // Graphical updates are resumed only after the base step has finished beginning.
            Facade.GraphicsPaneMgr.ResumeGraphicalUpdates();
        }

        protected override object OnMouseEnter(CadComponentSelection item)
        {
            return _viewModel.UpdateCADHoverMarker(item);
        }

        protected override object OnMouseLoiter(CadComponentSelection item)
        {
            return _viewModel.UpdateCADHoverMarker(item);
        }

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // Only Face and PolyBrep entities qualify, and every other entity type is rejected.
            return cadSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity == CADModelEntity.EntityType.Face || cadSelection.ComponentInfo.SubEntity.Entity.TypeOfEntity == CADModelEntity.EntityType.PolyBrep;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource source)
        {
            // This flag is how Undo knows that this instance owns the last CAD point. A step that
            // never received a selection leaves the view model untouched.
            _pointHasBeenSelected = true;
            // Only the first selected object is used. The Cast throws if that item is not a
            // CadComponentSelection.
            var selection = selectedObjects.Cast<CadComponentSelection>().First();
            _viewModel.AddSelectedCADPoint(selection);
            
            // The next step is the cloud-point step and shares the same view model, so the next
            // pick pairs with this one.
            return new AddCloudPointForCloudToCADStep(_viewModel) { IsCopy = true }.Yield();

        }

        protected override void OnUndo()
        {
            if (_pointHasBeenSelected)
            {
                _viewModel.RemoveLastSelectedCADPoint();
                _pointHasBeenSelected = false;
            }
        }
    }
}
