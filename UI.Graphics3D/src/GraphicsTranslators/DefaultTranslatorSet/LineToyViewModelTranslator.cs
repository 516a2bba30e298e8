/*
 * Maps a line view model onto a graphics line by copying the line geometry's frame and length once
 * the physical-toy check has passed. The frame is assigned directly with no CAD offset. The shared
 * physical and general toy settings are then applied, the entity is updated, the base translator
 * runs, and dimensions are refreshed with labels shown.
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

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class LineToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(LineToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            LineToyViewModel vm = (LineToyViewModel)obj;
            LineToy toy = vm.Toy;

            // An invalid toy ends the update here, before any line entity is created or changed.
            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsLine gfx = (IGraphicsLine)gfxSet.GetOrCreateEntity(gPro.AddLine);
            Line geom = toy.LineGeom;
            gfx.Frame = geom.Frame;
            gfx.Length = geom.Length;

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
