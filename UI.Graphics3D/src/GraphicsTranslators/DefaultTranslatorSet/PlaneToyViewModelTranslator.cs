/*
 * Maps a bounded-plane view model onto a graphics plane whose outline is the geometry's XY
 * boundary points scaled by the view model's display scale. The scaling is done on the list
 * returned by DeepCopy. The frame and bounding points are then set, followed by the shared
 * settings, Update, the base translator and a labelled dimension refresh.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Fitting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection.Base;
using UI.Localization.Localization;
using UI.Interfaces;
using UI.Settings.Base;
using UI.Data.Data;
using UI.Settings;
using GARSALIA.Geometry;
using GARSALIA.Data.Metrology;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class PlaneToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(PlaneToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            PlaneToyViewModel vm = (PlaneToyViewModel)obj;
            PlaneToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsPlane gfx = gfxSet.GetOrCreateEntity(gPro.AddPlane) as IGraphicsPlane;
            BoundedPlane geom = toy.BoundedPlaneGeom;

            // The points are expressed in the plane's own frame, so scaling them enlarges the
            // outline about the plane origin. For example, (2, 3, 0) with a DisplayScale of 1.5
            // becomes (3, 4.5, 0).
            List<NVector> bounds = geom.BoundingXYPointsInPlaneFrame.DeepCopy();
            foreach (NVector t in bounds) {
                t.x = t.x * vm.DisplayScale;
                t.y = t.y * vm.DisplayScale;
                t.z = t.z * vm.DisplayScale;
            }

            gfx.Frame = geom.Frame;
            gfx.BoundingPoints = bounds;
            
            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
