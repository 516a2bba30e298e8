/*
 * Maps a slot view model onto a graphics slot, copying the frame, length and width from the toy's
 * slot geometry and converting its slot type into a graphics shape. Only the Square type maps to a
 * square shape; every other type is drawn round. Shared settings, Update, the base translator and
 * a labelled dimension refresh follow in that order.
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
    class SlotToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(SlotToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            SlotToyViewModel vm = (SlotToyViewModel)obj;
            SlotToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsSlot gfx = (IGraphicsSlot)gfxSet.GetOrCreateEntity(gPro.AddSlot);
            Slot geom = toy.SlotGeom;
            gfx.Frame = geom.Frame;

            //set some specifics as well
            gfx.Shape = toy.SlotGeom.SlotType == Slot.TypeOfSlot.Square ? SlotShape.Square : SlotShape.Round;
            // Length and width are read from the toy's slot geometry on every update, so a changed
            // slot is redrawn at its new size.
            gfx.Length = toy.SlotGeom.Length;
            gfx.Width = toy.SlotGeom.Width;

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
