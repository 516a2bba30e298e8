/*
 * Turns an angular-dimension view model into graphics. A null toy leaves the set untouched, and a
 * toy that fails the shared physical-toy check stops the update. Otherwise the shared dimension
 * helper rebuilds the dimension graphics, with the label shown according to the view model's
 * ShowLabel flag. Every entity in the set is then tagged with the view model and refreshed.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using Color = System.Drawing.Color;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class AngularDimensionToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(AngularDimensionToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (AngularDimensionToyViewModel)obj;
            var toy = vm.Toy;
            if (toy == null)
            {
                return;
            }
            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
            {
                return;
            }
            UpdateDimensions(vm, toy, gPro, gfxSet, vm.ShowLabel);
            // The loop covers every entity in the set, not only those the dimension helper just
            // built, so each one points back to this view model for hit testing or lookup.
            foreach (var gfx in gfxSet.GetAllEntities())
            {
                gfx.UserData = vm;
                gfx.Update();
            }
        }
    }
}
