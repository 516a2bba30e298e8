using System;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using GraphicViewRole = UI.Interfaces.UI.GraphicViewRole;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    /// <summary>
    /// Draws a line of sight from the point's sole instrument to the point, on top of the normal
    /// point graphics.
    /// </summary>
    [DefaultTranslator]
    class TargetToyViewModelTranslator : PointToyViewModelTranslator
    {
        private enum EntityID
        {
            /// <summary>
            /// Fixed id so the line can be found again on later updates alongside the entities the
            /// base translator keeps.
            /// </summary>
            LineOfSight = 300
        };

        public override Type GetSupportedType()
        {
            return typeof(TargetToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // Do the normal point toy stuff
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            // Bail out if the toy had to clean itself up
            if (!gfxSet.Any())
            {
                // An empty set means the base translator removed everything, so no line of sight
                // is drawn either.
                return;
            }

            TargetToyViewModel vm = (TargetToyViewModel)obj;
            PointToy toy = vm.Toy;

            // Get the underlying entity
            IGraphicsLine gLine = (IGraphicsLine)gfxSet.GetEntity((int)EntityID.LineOfSight);


            // Bail out and remove the entity if it doesn't have an instrument
            var inst = toy.GetSoleInstrument();
            if (inst == null)
            {
                if (gLine != null)
                {
                    gLine.Remove();
                }

                // Clearing the slot makes the next visible update create a fresh line instead of
                // reusing the removed one.
                gfxSet.SetEntity((int)EntityID.LineOfSight, null);

                return;
            }

            // The cast yields null when the instrument has no view model of this type, which the
            // next check treats as not drawable.
            var instVm = (InstrumentToyViewModelBase)vm.Facade.ViewModelForToy(inst);

            // Bail out and remove the entity if it doesn't own it or if the toy is (graphically) invisible
            if (instVm == null || vm.VisibilityState != VisibilityState.Visible || instVm.VisibilityState != VisibilityState.Visible || !(instVm.DrawLinesOfSight))
            {
                if (gLine != null)
                {
                    gLine.Remove();
                }

                gfxSet.SetEntity((int)EntityID.LineOfSight, null);

                return;
            }

            // Create a new entity if there isn't already one extent
            if (gLine == null)
            {
                gLine = (IGraphicsLine)gfxSet.GetOrCreateEntity((int)EntityID.LineOfSight, gPro.AddLine);
                gLine.LineThicknessInPixels = 1;
                gLine.HitTestable = false;
            }

            gLine.DisplayColor = PaneVm.GraphicViewRole == GraphicViewRole.Reporting ? GraphicsTranslatorSetBase.ReportingForegroundColor : GraphicsTranslatorSetBase.PrimaryForegroundColor;
            

            var origin = inst.InstTrans.GetTranslation();
            var dir = (toy.Point - origin);

            // The frame points from the instrument toward the point and the length spans the gap;
            // a point at 10 units from the instrument gives a line of length 10.
            gLine.Frame = new GARSALIA.Core.NTransform(origin, dir.ToUnitVector());
            gLine.Length = dir.Length();

            gLine.Update();
        }
    }
}
