/*
 * Prompt step for quick alignment that repeatedly lets the user click planar or cylindrical CAD
 * faces and turns each into a hardpoint. Hovering shows a surface marker. The selection features
 * switch off point selection and CAD edges, and clicks use exact geometry. Each accepted click
 * creates a construction from the CAD surface in the alignment's actual input bucket. It then
 * copies the CAD model into the nominal input bucket unless it is already there, so one model can
 * feed many hardpoints without being added twice. The alignment is fetched through a delegate on
 * each selection.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectQuickAlignmentInputStep : SelectionStep
    {
        // you can select planar and cylindrical CAD faces
        private readonly Func<Alignment> _alignmentFunc;

        public SelectQuickAlignmentInputStep(Func<Alignment> alignmentFunc) : base(() => Strings.Click_on_CAD_to_define_measurement_hardpoints)
        {
            _alignmentFunc = alignmentFunc;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectQuickAlignmentInputStep(_alignmentFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CADComponent;

        public override SelectionModeFeatures MouseOverSelectionFeatures
        {
            get
            {
                var feat = base.MouseOverSelectionFeatures;
                // Hover ignores points and CAD edges, so only faces are highlighted and offered.
                feat.PointSelection = false;
                feat.IgnoreCADEdges = true;
                return feat;
            }
        }

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                var feat = base.MouseClickSelectionFeatures;
                feat.PointSelection = false;
                // Clicks keep the same restrictions and also use exact geometry for the picked
                // point and normal on the CAD model.
                feat.SelectedPointAndNormalOnCADModelUseExactGeometry = true;
                feat.IgnoreCADEdges = true;
                return feat;
            }
        }

        protected override object OnMouseEnter(
            CadComponentSelection candidate)
        {
            // Mouse enter and loiter both return the same surface marker for the hovered
            // component.
            return
                CadHelper.GenerateCadMarker(
                    candidate, CadExtractionMode.CadSurface);
        }

        protected override object OnMouseLoiter(
            CadComponentSelection candidate)
        {
            return
                CadHelper.GenerateCadMarker(
                    candidate, CadExtractionMode.CadSurface);
        }

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // A missing ExtractResults yields null, which fails both type tests, so faces without
            // extracted geometry are refused.
            var geometry = cadSelection.ComponentInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry;
            return geometry is GARSALIA.Geometry.Plane || geometry is GARSALIA.Geometry.Cylinder;
        }

        protected override bool RepeatAfterSelection
        {
            get
            {
                return true;
            }
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(
            List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            var alignment = _alignmentFunc.Invoke();
            var inputBucket = alignment.GetActualInputBucket(false);

            // get input 
            var cadObj = (ICadComponentSelection)selectedObjects[0];

            // Outside unit tests, a click on a component for which CadHelper.ContainsTarget is
            // true does nothing and returns null.
            if (!GARSALIA.Core.Globals.InUnitTest && CadHelper.ContainsTarget(cadObj.ComponentInfo)) return null;

            // The construction is placed in the holder of the actual input bucket, built by CAD
            // surface extraction and named with the hardpoint string plus "1".
            var command =
                new CreateConstructionFromPhysicalToyExtractCommand(
                    Facade,
                    cadObj.YieldList(),
                    inputBucket.GetFirstHolderOfMe(),
                    CadExtractionMode.CadSurface,
                    Strings.Hardpoint + "1");
            // The selection's toy is cast to CADToy before the command runs; a toy of another type
            // makes the cast throw.
            var cadToy = (CADToy) cadObj.Toy;
            await command.Run();

            // add it to the nominals as well
            var nominalInputBucket = alignment.GetNominalInputBucket();
            // The containment check keeps a second hardpoint on the same model from copying that
            // model into the nominal bucket again.
            if (!nominalInputBucket.GetChildToysAndDrillContainers().Contains(cadToy))
            {
                var command2 =
                    new CopyCommand(
                        Facade,
                        cadToy.GetFirstHolderOfMe().Yield(),
                        nominalInputBucket);
                await command2.Run();
            }

            return null;
        }
    }
}
