/*
 * Maps a sphere view model onto a graphics sphere using the geometry's frame and radius, returning
 * early when the physical-toy check fails. For CAD-extracted spheres, the displayed radius shrinks
 * by the CAD back-off amount when normals are inward-positive and grows by it otherwise, as in the
 * cylinder translator. Shared settings, Update, the base translator and a labelled dimension
 * refresh follow.
 */
using System;
using GARSALIA.CAD;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection.Base;
using UI.Interfaces;
using UI.Settings.Base;
using UI.Data.Data;
using UI.Settings;
using GARSALIA.Geometry;
using GARSALIA.Core;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class SphereToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(SphereToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            SphereToyViewModel vm = (SphereToyViewModel)obj;
            SphereToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsSphere gfx = (IGraphicsSphere)gfxSet.GetOrCreateEntity(gPro.AddSphere);
            Sphere geom = toy.SphereGeom;
            NTransform frame = new NTransform(geom.Frame);
            gfx.Frame = frame;
            gfx.Radius = geom.Radius;

            if (toy.WasExtractedFromCad) {
                // Example: a radius of 10 with a back-off of 0.02 is drawn as 9.98 for
                // inward-positive normals and 10.02 otherwise, while the geometry keeps 10.
                gfx.Radius = gfx.Radius + (geom.InwardPositiveNormals ? - CadConstants.FitScaleBackOffAmount() : CadConstants.FitScaleBackOffAmount()); //Need a bit of space around features to avoid overlaps
            }

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
