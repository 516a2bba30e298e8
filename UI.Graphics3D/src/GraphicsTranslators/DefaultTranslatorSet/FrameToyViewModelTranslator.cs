/*
 * Maps a frame view model onto a graphics frame marker, sized by the view model's display size and
 * marked active only for the converter's current working frame. Its frame comes straight from the
 * toy rather than from a geometry object. Unlike the shape translators, it refreshes no dimensions
 * after the base translator runs.
 */
using System;
using GARSALIA.Core;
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

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class FrameToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(FrameToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            FrameToyViewModel vm = (FrameToyViewModel)obj;
            FrameToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            // True only when this toy compares equal to the building converter's working frame
            // toy; every other frame is drawn inactive.
            bool amIWorkingFrame = vm.Facade.Building.Converter.WorkingFrameToy == toy;
            IGraphicsFrame gfx = (IGraphicsFrame)gfxSet.GetOrCreateEntity(gPro.AddFrame);

            //set values
            gfx.Frame = toy.Frame; //handled separately than GetLocalPointFrame
            gfx.Active = amIWorkingFrame;

            // FrameSize comes from the view model and affects only the drawn marker, not the toy's
            // frame.
            gfx.Size = vm.FrameSize; //size for display
            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);

            gfx.Update();
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
        }
    }
}
