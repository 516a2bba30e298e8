/*
 * Pushes a mesh toy's faces and value-based colours to a graphics mesh, but only when something
 * that affects them has changed. A LastUpdateState object stored with the entity set remembers the
 * toy revision, colour revision and colorization mode of the last push. Each call compares the
 * current values against it and skips the mesh copy when all three match. Specular level, edge
 * drawing, the uncolored grey and the shared settings are still applied on every call, followed by
 * Update and the base translator.
 */
using System;
using System.Linq;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Data.Data;
using UI.Injection.Base;
using UI.Interfaces;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Core;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet {
    [DefaultTranslator]
    class MeshToyViewModelTranslator : PhysicalToyViewModelTranslator {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MeshToyViewModelTranslator");

        /// <summary>
        /// One instance is kept per entity set and created on first use through GetOrCreateObject,
        /// so the cached revisions belong to the entity set rather than to the translator.
        /// </summary>
        private class LastUpdateState {
            public long ToyRevisionLevel;
            public long ColorRevisionLevel;
            public ColorizationMode DesiredColorizationMode;
        }

        public override Type GetSupportedType() {
            return typeof(MeshToyViewModel);
        }

        public override void OnUpdateObjectRequest(object obj, int updateLevel, IGraphicsProvider gPro, GraphicsEntitySet gfxSet) {
            MeshToyViewModel vm = (MeshToyViewModel)obj;
            MeshToy toy = vm.Toy;

            if (!CheckPhysicalToyAndClearGfxIfNotValid(toy, gfxSet))
                return;

            IGraphicsMesh gfx = (IGraphicsMesh)gfxSet.GetOrCreateEntity(gPro.AddMesh);

            var state = gfxSet.GetOrCreateObject(() => new LastUpdateState());
            long toyRevisionLevel = toy.RevisionLevel;
            long colorRevisionLevel = vm.GetColorRevision();
            ColorizationMode desiredColorizationMode = DesiredColorizationMode(vm.Facade, toy, vm);

            bool toyHasChanged = !(toyRevisionLevel == state.ToyRevisionLevel);
            bool graphicsColorizationUpdateNeeded = ((colorRevisionLevel != state.ColorRevisionLevel) || ((state.DesiredColorizationMode != desiredColorizationMode)));
            if (toyHasChanged || graphicsColorizationUpdateNeeded) {
                logger.Debug("pushing mesh vertices/faces " + toy.GetPath() + " to graphics.");
                // The state is recorded before the mesh is sent, so later calls with the same
                // revisions and mode treat this push as done.
                state.ToyRevisionLevel = toyRevisionLevel;
                state.ColorRevisionLevel = colorRevisionLevel;
                state.DesiredColorizationMode = desiredColorizationMode;

                // vertexCount holds the toy's face count. When it is 0, SetMesh is skipped and the
                // entity keeps whatever mesh it already holds.
                ulong vertexCount = toy.GetFaceCount();
                if (vertexCount > 0) { //else the GARSALIA has an error
                    NMesh nMesh = toy.GetMeshCopy(); // May need to call this again in the case the fit does not create the colors.
                    
                    NValueMesh vm_t = nMesh as NValueMesh;
                    if (vm_t != null)
                    {
                        int valCount = vm_t.Values?.Count ?? 0;
                        // Colours are built only when the value count matches the face count or
                        // the vertex count. For a mesh with 100 faces and 52 vertices, 52 or 100
                        // values qualify, while 60 leaves the copy's colours untouched.
                        if (valCount == (long)vertexCount || (valCount == nMesh.Vertices.Count))
                        {
                            nMesh.Colors = vm.GetColors(vm_t.Values).ToList(); //always push as there is a new mapping function each time
                            nMesh.Colors = AdjustColorSettingsBasedOnColorizationMode(nMesh.Colors, desiredColorizationMode).ToList();
                        }
                    }
                    gfx.SetMesh(nMesh);
                }

            }

            gfx.Specular = SpecularType.Low; // Meshes are depreciated, SpecularType, turning on one-sided, and back / front coloring will slow them down some

            // The fixed grey is opaque (alpha 255) and is set before the shared settings calls
            // that follow.
            if (desiredColorizationMode == ColorizationMode.Uncolored) { //happens on non-minimum deviation/contour colorized meshes
                gfx.DisplayColor = System.Drawing.Color.FromArgb(255, 100, 100, 100);
            }

            gfx.ShowEdges = vm.DrawEdges;

            GiveEntityNormalPhysicalToySettings(toy, vm, gfx);
            GiveEntityNormalToySettings(toy, vm, gfx);
            if (toy.WasExtractedFromCad) {
                // Applies only to CAD-extracted meshes; other meshes keep whatever Z displacement
                // the entity already has.
                gfx.ZDisplacement = -2000;
            }
            gfx.Update();

            base.OnUpdateObjectRequest(obj, updateLevel, gPro, gfxSet);
        }
    }
}
