using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;


namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    /// <summary>
    /// Draws a torus from the toy's geometry, then lets the base translator and dimensions add
    /// their own graphics.
    /// </summary>
    [DefaultTranslator]
    class TorusToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(TorusToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            TorusToyViewModel vm = (TorusToyViewModel)obj;
            TorusToy toy = vm.Toy;

            // Bail out if the toy isn't valid
            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
            {
                // The validity check has already cleared the graphics, so nothing is left to
                // update.
                return;
            }

            // Get the underlying entity
            IGraphicsTorus gTorus = (IGraphicsTorus)gfxSet.GetOrCreateEntity(gPro.AddTorus);

            // Give it the current toy's world settings
            var torGeom = toy.TorusGeom;

            gTorus.Frame = torGeom.Frame;
            gTorus.MajorRadius = torGeom.MajorRadius;
            gTorus.MinorRadius = torGeom.MinorRadius;

            // Give it the attributes acquired from the toy
            GiveEntityNormalPhysicalToySettings(toy, vm, gTorus);

            // Give it the attributes acquired from the vm
            GiveEntityNormalToySettings(toy, vm, gTorus);

            // Geometry and display settings must all be set before this single update.
            gTorus.Update();

            // Runs after the torus is updated so the base work sees the current entity.
            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);


            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
