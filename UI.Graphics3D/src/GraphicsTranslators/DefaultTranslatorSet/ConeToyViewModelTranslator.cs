/*
 * Maps a cone view model onto a full-revolution graphics cone, taking the frame, length and
 * included angle from the toy's cone geometry. If the physical-toy check fails, the method returns
 * at once and leaves the entity set to that check. For toys extracted from CAD, the displayed
 * origin is shifted along the frame's Z axis by the CAD back-off amount. The shared display
 * settings are then applied and the entity is updated, after which the base translator runs and
 * dimensions are refreshed with labels shown.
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
    class ConeToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(ConeToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            ConeToyViewModel vm = (ConeToyViewModel)obj;
            ConeToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsCone gfx = (IGraphicsCone)gfxSet.GetOrCreateEntity(gPro.AddCone);
            Cone geom = toy.ConeGeom;
            gfx.Frame = new NTransform(geom.Frame);
            gfx.Length = geom.Length;
            gfx.Angle = geom.IncludedAngle;
            // A span of 360 starting at 0 covers the whole revolution, and wall thickness is reset
            // to 0 on every update.
            gfx.ThetaSpan = 360;
            gfx.ThetaStart = 0;
            gfx.WallThickness = 0;

            if (toy.WasExtractedFromCad) {
                //move down direction a bit to avoid overlap.
                NVector dir = new NVector(geom.Frame.GetZAxis());
                dir.Normalize();
                // The offset is a unit Z vector scaled by the back-off amount. With a back-off of
                // 0.01 it points 0.01 along +Z when normals are inward-positive and 0.01 along -Z
                // otherwise.
                dir.Scale(CadConstants.FitScaleBackOffAmount()); //always move in the down direction slightly
                if (!geom.InwardPositiveNormals)
                    dir.Reverse();
                // Only the displayed frame's translation is replaced, with the geometry origin
                // plus the offset computed above.
                gfx.Frame.SetTranslation(geom.Frame.GetTranslation() + dir); //add displacement (the newly created NTransform will affect both point and orientation)
            }

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
