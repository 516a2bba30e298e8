/*
 * Maps an ellipse view model onto a graphics ellipse by copying the geometry's frame and its major
 * and minor axes, and draws nothing further when the physical-toy check fails. Unlike the cone and
 * cylinder translators, it assigns the frame as it is rather than wrapping it in a new NTransform,
 * and it applies no CAD offset. Shared settings, Update, the base translator and a labelled
 * dimension refresh follow in that order.
 */
using System;
using GARSALIA.Core;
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
    class EllipseToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(EllipseToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            EllipseToyViewModel vm = (EllipseToyViewModel)obj;
            EllipseToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsEllipse gfx = (IGraphicsEllipse)gfxSet.GetOrCreateEntity(gPro.AddEllipse);
            Ellipse geom = toy.EllipseGeom;
            gfx.Frame = geom.Frame;
            gfx.MajorAxis = geom.MajorAxis;
            gfx.MinorAxis = geom.MinorAxis;

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);

            UpdateDimensions(vm, toy, gPro, gfxSet, true);
        }
    }
}
