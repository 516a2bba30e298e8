/*
 * Shows a CAD feature toy as a mesh entity. When the toy is invalid, hidden by ShowAsVisible, or
 * has no mesh, the existing entity is removed and the set is cleared. Otherwise the mesh entity is
 * created if needed and given the normal physical-toy and toy styling.
 */
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using System;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    [DefaultTranslator]
    internal class CadFeatureToyViewModelTranslator : PhysicalToyViewModelTranslator
    {
        public override Type GetSupportedType()
        {
            return typeof(CADFeatureToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet)
        {
            var vm = (CADFeatureToyViewModel)obj;
            var toy = vm.Toy;
            var mesh = toy.Mesh;
            var gfxEntity = (IGraphicsMesh)gfxSet.GetEntity();
            // The mesh is read before the checks because a null mesh counts as "not drawable",
            // just like an invalid or hidden toy.
            if (!(toy.Valid && ShowAsVisible(vm)) || mesh == null)
            {
                if (gfxEntity != null)
                {
                    gfxEntity.Remove();
                }
                gfxSet.Clear();
                return;
            }

            // The mesh is assigned only when the entity is first created. On later updates only
            // the styling is reapplied; a new toy.Mesh is not pushed to an entity that already
            // exists.
            if (gfxEntity == null)
            {
                gfxEntity = (IGraphicsMesh)gfxSet.GetOrCreateEntity(gPro.AddMesh);
                gfxEntity.SetMesh(mesh);
            }
            GiveEntityNormalPhysicalToySettings(toy, vm, gfxEntity);
            GiveEntityNormalToySettings(toy, vm, gfxEntity);
            gfxEntity.Update();
        }
    }
}
