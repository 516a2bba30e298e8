/*
 * Pushes a CAD toy view model onto a CAD model graphics entity. Each update request reuses or
 * creates that entity, copies the toy's transform and model into it, takes PMI visibility from
 * application settings and applies the shared toy settings. It then updates the entity and hands
 * the request to the base translator before the optional one-time autoscale. The colour override
 * derives the display and back-face colours from the toy's object colour.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GraphicsPanes;
using System;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;
using Color = System.Drawing.Color;
using GARSALIA.Data.Framework;
using GARSALIA.Graphics;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CadToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(CadToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // A direct cast, so any object other than a CadToyViewModel throws
            // InvalidCastException here.
            var vm = (CadToyViewModel)obj;
            var toy = vm.Toy;
            // The provider's add method is passed as the factory, so an entity already stored in
            // the set is reused and only a missing one is created.
            var gfxEntity = (IGraphicsCADModel)gfxSet.GetOrCreateEntity(gPro.AddCADModel);
            gfxEntity.Frame = toy.Transform;
            gfxEntity.CADModel = toy.Model;
            gfxEntity.SuppressEdges = false;
            gfxEntity.ShowPMI = OverwriteSettingsProfile<ApplicationSettings>.Instance.ShowPmi;
            GiveEntityNormalToySettings(toy, vm, gfxEntity);
            gfxEntity.Update();
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
            // Autoscale runs once per request flag, and the flag is reset so later updates keep
            // the user's view.
            if (vm.OneShotAutoscale)
            {
                gPro.Autoscale(gfxEntity.Yield(), null);
                vm.OneShotAutoscale = false;
            }
        }

        protected override void SetColorOnToy(Toy toy, IGraphicsEntity gfx, IToyViewModel vm)
        {
            var gfxModel = (IGraphicsCADModel)gfx;
            gfx.DisplayColor = ((IObjectColor)toy).ObjectColor;
            // Back faces are coloured only for fully opaque models (alpha 255); translucent models
            // skip it.
            gfxModel.UseBackFaceColor = gfx.DisplayColor.A == 255;
            if (gfxModel.UseBackFaceColor)
            {
                // The back-face colour keeps the display alpha, which is always 255 at this point,
                // and takes its RGB from the configured default back-face colour.
                gfxModel.BackFaceColor = Color.FromArgb(gfx.DisplayColor.A, OverwriteSettingsProfile<ApplicationSettings>.Instance.DefaultColors.CadBackFaceColor);
            }

            // Model colours are overridden unless the view model uses its special colouring.
            gfxModel.OverrideColorRGB = !((CadToyViewModel)vm).UsingSpecialColor;
        }
    }
}
