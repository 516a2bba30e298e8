/*
 * Draws a circle view model as one circle entity, reused or created, whose frame and radius both
 * come from the toy's circle geometry. Physical-toy and toy styling are applied next, then the
 * base translator update runs. Dimension graphics follow, with labels always shown.
 */
using GARSALIA.GraphicsPanes;
using System;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using Color = System.Drawing.Color;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CircleToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(CircleToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (CircleToyViewModel)obj;
            var toy = vm.Toy;
            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
            {
                return;
            }
            var gfxEntity = (IGraphicsCircle)gfxSet.GetOrCreateEntity(gPro.AddCircle);
            var geom = toy.CircleGeom;
            gfxEntity.Frame = geom.Frame;
            gfxEntity.Radius = geom.Radius;
            GiveEntityNormalPhysicalToySettings(toy, vm, gfxEntity);
            GiveEntityNormalToySettings(toy, vm, gfxEntity);
            gfxEntity.Update();
            // The base update and dimensions run after the circle entity has been updated, in the
            // same order as the arc translator.
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
