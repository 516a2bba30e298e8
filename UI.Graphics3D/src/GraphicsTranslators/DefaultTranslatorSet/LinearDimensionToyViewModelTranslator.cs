/*
 * Draws only the dimension graphics of a line toy: no line entity is created, and label visibility
 * follows the view model's ShowLabel flag. A null toy returns before the physical-toy check is
 * reached. After the refresh, every entity in the set is tagged with the view model as user data
 * and updated, and the base translator is not called.
 */
using System;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection.Base;
using UI.Interfaces;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class LinearDimensionToyViewModelTranslator : PhysicalToyViewModelTranslator {
        public override Type GetSupportedType() {
            return typeof(LinearDimensionToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            LinearDimensionToyViewModel vm = (LinearDimensionToyViewModel)obj;
            LineToy toy = vm.Toy;

            if (toy == null)
                return;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            UpdateDimensions(vm, toy, gPro, gfxSet, vm.ShowLabel);
            var entitiesCollections = gfxSet.GetAllEntities();
            foreach (var entity in entitiesCollections) {
                entity.UserData = vm;
                entity.Update();
            }
        }
    }
}
