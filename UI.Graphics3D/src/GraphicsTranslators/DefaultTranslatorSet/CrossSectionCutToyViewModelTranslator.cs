/*
 * Rebuilds the polylines for a cross-section cut's plane-model intersection curves on every
 * update, with no reuse of earlier entities. All previous entities are removed and the list is
 * cleared before the validity and visibility check, so an invalid or hidden toy leaves nothing
 * drawn. Each curve gets a new hit-testable polyline coloured by the pane's view role. Its
 * UserIndex is the curve's position in the result list, and that index is matched against the view
 * model's SplineHighlightList.
 */
using System;
using System.Collections.Generic;
using GARSALIA;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic;
using UI.BusinessLogic.ViewModels.Toys;
using GraphicViewRole = UI.Interfaces.UI.GraphicViewRole;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CrossSectionCutToyViewModelTranslator : ToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof (CrossSectionCutToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // A direct cast throws if the object is not a CrossSectionCutToyViewModel.
            var vm = (CrossSectionCutToyViewModel)obj;
            var toy = vm.Toy;

            // Retrieve or make a new multiple entity collection.
            List<IGraphicsEntity> curvesGfx = gfxSet.GetOrAddEntityList();

            // Remove any existing entities
            curvesGfx.ForEach(curveGfx => curveGfx.Remove());
            // Clearing after removal keeps the list holding only the entities created in this
            // pass.
            curvesGfx.Clear();

            if (!toy.Valid || !ShowAsVisible(vm))
            {
                return;
            }

            // create or update an IGraphicsPolyLine using the SectionIntersectBundle on the toy.
            if (toy.PlaneModelIntersectResults?.Curves?.HasElements() == true)
            {
                // The counter gives each curve its position; for example, the third curve gets
                // UserIndex 2.
                int curveIndex = 0;
                foreach (PlaneModelIntersectBundle.Curve curve in toy.PlaneModelIntersectResults.Curves)
                {
                    IGraphicsPolyLine curveGfx = gPro.AddPolyLine();
                    curvesGfx.Add(curveGfx);

                    curveGfx.HitTestable = true;
                    curveGfx.Points = curve.Points.MakeCopy();

                    switch (PaneVm.GraphicViewRole)
                    {
                        // Reporting and Overlay panes share the reporting colour; every other role
                        // uses the primary colour.
                        case GraphicViewRole.Reporting:
                        case GraphicViewRole.Overlay:
                            curveGfx.DisplayColor = GraphicsTranslatorSetBase.ReportingForegroundColor;
                            break;
                        default:
                            curveGfx.DisplayColor = GraphicsTranslatorSetBase.PrimaryForegroundColor;
                            break;
                    }

                    // Keep the extracted geometry in a non-lively reference for hit testing
                    curveGfx.ExtractedGeom = curve.ExtractedGeom;
                    curveGfx.UserIndex = curveIndex++;

                    curveGfx.UserData = vm;

                    UpdateGraphicsOnGivenEntity(toy, vm, curveGfx);

                    // This runs after UpdateGraphicsOnGivenEntity, so a highlight set there is
                    // kept, and a curve is also highlighted when its index is listed; a null list
                    // counts as not listed.
                    curveGfx.Highlighted = curveGfx.Highlighted || (vm.SplineHighlightList?.Contains(curveGfx.UserIndex) ?? false);

                    curveGfx.Update();
                }
            }
        }
    }
}
