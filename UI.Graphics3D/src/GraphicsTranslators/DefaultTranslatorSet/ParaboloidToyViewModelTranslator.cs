/*
 * Maps a paraboloid view model onto a full-revolution graphics paraboloid, taking the frame from
 * the geometry but the length from the toy itself. The graphics shape parameter K is derived from
 * the focal length, and the sweep is fixed at 360 from 0 with zero wall thickness. The usual
 * settings, Update, base translator and labelled dimension refresh follow.
 */
using System;
using GARSALIA.CAD;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection.Base;
using UI.Interfaces;
using UI.Settings.Base;
using UI.Data.Data;
using UI.Settings;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class ParaboloidToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(ParaboloidToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            ParaboloidToyViewModel vm = (ParaboloidToyViewModel)obj;
            ParaboloidToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsParaboloid gfx = (IGraphicsParaboloid)gfxSet.GetOrCreateEntity(gPro.AddParaboloid);
            Paraboloid geom = toy.ParaboloidGeom;
            gfx.Frame = geom.Frame;
            gfx.Length = toy.Length;
            // K is four times the focal length; for example, a focal length of 2.5 gives K = 10.
            gfx.K = geom.FocalLength * 4;
            gfx.ThetaSpan = 360;
            gfx.ThetaStart = 0;
            gfx.WallThickness = 0;
            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
