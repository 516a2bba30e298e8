/*
 * Maps a cylinder view model onto a graphics cylinder, taking the frame, radius and length from
 * the toy's cylinder geometry, and returns early when the physical-toy check fails. For
 * CAD-extracted toys the displayed radius is nudged by the CAD back-off amount, inward or outward
 * depending on the normal direction. Shared settings are applied before Update, then the base
 * translator runs and dimensions are refreshed with labels.
 */
using System;
using GARSALIA.Core;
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
namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class CylinderToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(CylinderToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            CylinderToyViewModel vm = (CylinderToyViewModel)obj;
            CylinderToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsCylinder gfx = (IGraphicsCylinder)gfxSet.GetOrCreateEntity(gPro.AddCylinder);
            Cylinder geom = toy.CylinderGeom;
            gfx.Frame = new NTransform(geom.Frame);
            gfx.Radius = geom.Radius;
            gfx.Length = geom.Length;

            if (toy.WasExtractedFromCad) {
                // Example: a radius of 5 with a back-off of 0.01 is drawn as 4.99 when normals are
                // inward-positive and 5.01 otherwise. Only the displayed radius changes; the
                // geometry keeps 5.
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
