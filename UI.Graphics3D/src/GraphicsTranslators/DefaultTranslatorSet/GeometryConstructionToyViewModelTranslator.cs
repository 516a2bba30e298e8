/*
 * Shows a bullseye textured quad at a geometry construction's nominal point. It appears only while
 * all of these hold: the construction is the primary HUD's current measurement target, the nominal
 * is a valid PointToy with a normal, and the actual behavior is a PointBehavior. Each failed check
 * removes any existing quad and returns. The quad is created once with fixed texture and display
 * settings. Its frame is recomputed on every update from the point and normal.
 */
using System;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using PointBehavior = GARSALIA.Data.Metrology.PointBehavior;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    class GeometryConstructionToyViewModelTranslator : ToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(GeometryConstructionToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            GeometryConstructionToyViewModel vm = (GeometryConstructionToyViewModel)obj;
            GeometryConstruction geomConstruction = vm.Toy;

            // Update levels are not used; every request runs the full bullseye check.
            UpdateBullseye(vm, geomConstruction, gPro, gfxSet);
        }

        private void UpdateBullseye(GeometryConstructionToyViewModel vm, GeometryConstruction geomConstruction, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            // Gets the existing entity, if any.
            IGraphicsTexturedQuad gFxTexturedQuad = (IGraphicsTexturedQuad)gfxSet.GetEntity();

            // Bail and hide if the construction isn't the current measurement target
            if (vm.Facade.InstManager.PrimaryHudModel?.MeasurementController.MeasurementTarget != geomConstruction)
            {
                if (gFxTexturedQuad != null)
                {
                    gFxTexturedQuad.Remove();
                }
                return;
            }

            // The as-cast gives null for a nominal that is not a PointToy, which the next check
            // treats like an invalid point.
            var pointToy = geomConstruction.GetNominal() as PointToy;

            // Bail and hide if the nominal isn't a point
            if (pointToy == null || !pointToy.Valid)
            {
                if (gFxTexturedQuad != null)
                {
                    gFxTexturedQuad.Remove();
                }
                return;
            }

            // Bail and hide if the point toy doesn't have a normal
            if (pointToy.Normal == null)
            {
                if(gFxTexturedQuad != null)
                {
                    gFxTexturedQuad.Remove();
                }
                return;
            }

            // Check to make sure it contains a point behavior to show the texture. 
            if (!(geomConstruction.GetActualBehavior() is PointBehavior))
            {
                if (gFxTexturedQuad != null)
                {
                    gFxTexturedQuad.Remove();
                }
                return;
            }

            if (gFxTexturedQuad == null)
            {
                // These settings are applied only at creation; later updates change only the
                // frame.
                gFxTexturedQuad = (IGraphicsTexturedQuad)gfxSet.GetOrCreateEntity(gPro.AddTexturedQuad);
                gFxTexturedQuad.TexturePath = "GARSALIA.Graphics.HOOPSVisualize.internal.textures.bullseye.png";
                gFxTexturedQuad.Overlay = false;
                gFxTexturedQuad.ZDisplacement = -300;
                // The quad's size is set in world units rather than pixels.
                gFxTexturedQuad.SizeInWorld = 0.5;
                gFxTexturedQuad.UserData = vm;
                gFxTexturedQuad.HitTestable = false;
            }

            // The origin is the point moved by 0.001 times the normal; for example, point (10,0,0)
            // with normal (0,0,1) gives origin (10,0,0.001), and the normal also sets the
            // orientation.
            gFxTexturedQuad.Frame = new NTransform(pointToy.Point + pointToy.Normal * 0.001, pointToy.Normal);
            gFxTexturedQuad.Update();
        }
    }
}
