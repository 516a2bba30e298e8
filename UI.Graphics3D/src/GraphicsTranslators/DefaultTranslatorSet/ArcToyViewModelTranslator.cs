/*
 * Draws an arc view model as a single arc entity, reused from the set or created on first use. The
 * entity takes its frame and sweep from the toy's arc geometry and its radius from the toy itself.
 * Shared physical-toy and toy styling is applied next, then the base translator's update runs.
 * Dimension graphics are added last, with labels always shown.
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
    internal class ArcToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(ArcToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (ArcToyViewModel)obj;
            var toy = vm.Toy;
            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
            {
                return;
            }
            var gfxEntity = (IGraphicsArc)gfxSet.GetOrCreateEntity(gPro.AddArc);
            var geom = toy.ArcGeom;
            gfxEntity.Frame = geom.Frame;
            // The sweep is measured in the arc geometry's own frame, from angle 0 to SpanDeg; for
            // example, a SpanDeg of 90 gives a quarter arc.
            gfxEntity.AngleStart = 0;
            gfxEntity.AngleEnd = geom.SpanDeg;
            gfxEntity.DrawArrows = false;
            // The radius comes from the toy rather than from the arc geometry, unlike the circle
            // translator.
            gfxEntity.Radius = toy.Radius;
            GiveEntityNormalPhysicalToySettings(toy, vm, gfxEntity);
            GiveEntityNormalToySettings(toy, vm, gfxEntity);
            gfxEntity.Update();
            // The base update runs only after the arc entity has been configured and updated, and
            // before the dimension graphics are built.
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
