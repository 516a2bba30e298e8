/*
 * Cycles all mesh toys through test colorization modes. Each `Do` advances a static mode to the
 * next enum value and builds a copy of every mesh toy's mesh carrying random colors or random
 * scalar values, per face or per vertex, for that mode. It swaps the copy into the toy, requests a
 * dirt sweep and redraws the mesh view models. Mode and random generator are static, so the cycle
 * continues across command instances, and `Undo` does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class TestMeshColorizationCommand : CommandBase
    {
        #region Inner Types

        /// <summary>
        /// `Do` steps through these by integer value, so their order is the test order:
        /// `ObjectColor` 0 through `PerVertexColorizer` 4.
        /// </summary>
        enum MeshColorizationTestMode
        {
            ObjectColor,
            PerFaceColors,
            PerVertexColors,
            PerFaceColorizer,
            PerVertexColorizer,
        }
        #endregion


        #region Public Methods

        public TestMeshColorizationCommand(IFacade facade)
            : base(facade)
        {
        }

        public override async Task Do()
        {
            var testMode = _currentMode;
            var next = (int)testMode + 1;
            // Wraps after the largest value: from `PerVertexColorizer` (4) next is 5, which
            // exceeds 4 and resets to 0 (`ObjectColor`). Starting from `ObjectColor`, the first
            // `Do` therefore runs `PerFaceColors`.
            if (next > (int)Enum.GetValues(typeof(MeshColorizationTestMode)).Cast<MeshColorizationTestMode>().Max())
            {
                next = 0;
            }
            _currentMode = (MeshColorizationTestMode)next;

            var allMeshToyViewModels = Facade?.AllToyViewModelsOfType<MeshToyViewModel>();
            foreach (var vm in allMeshToyViewModels)
            {
                TestVM(vm);
            }

            RequestDirtSweep();

            // The view models are fetched again after the sweep, and that fresh list is what gets
            // redrawn.
            allMeshToyViewModels = Facade?.AllToyViewModelsOfType<MeshToyViewModel>();
            _gfxPaneMgr?.UpdateGraphicsForObjects(allMeshToyViewModels, 999);
        }

        public override async Task Undo()
        {
        }

        public override string Description { get; set; }

        #endregion



        #region Private Methods

        /// <summary>
        /// Works on a copy of the toy's mesh and returns early, leaving the toy untouched, when the
        /// copy has no faces or is invalid.
        /// </summary>
        private void TestVM(MeshToyViewModel vm)
        {
            var meshToy = vm?.Toy;
            var nativeBaseMesh = meshToy.GetMeshCopy();
            if (nativeBaseMesh.GetNumFaces() <= 0)
                return;

            if (!nativeBaseMesh.IsMeshValid())
                return;

            var nativeValueMesh = new NValueMesh();
            nativeValueMesh.Append(nativeBaseMesh);
            // Both lists start empty, so in `ObjectColor` mode the swapped-in mesh carries no
            // colors and no values.
            nativeValueMesh.Values = new List<double>();
            nativeValueMesh.Colors = new List<System.Drawing.Color>();

            // Each channel is `NextDouble`×255 + 0.5, truncated to int, giving 0–255; e.g. 0.999
            // gives 255.245 and so 255.
            Func<System.Drawing.Color> rFunc = () =>
                System.Drawing.Color.FromArgb((int)(_meshColorTestRand.NextDouble() * 255.0 + 0.5),
                                              (int)(_meshColorTestRand.NextDouble() * 255.0 + 0.5),
                                              (int)(_meshColorTestRand.NextDouble() * 255.0 + 0.5));
            // Scalar values lie in [0, 1).
            Func<double> dFunc = _meshColorTestRand.NextDouble;

            if (_currentMode != MeshColorizationTestMode.ObjectColor)
            {
                if (_currentMode == MeshColorizationTestMode.PerFaceColors)
                {
                    // One random color per face.
                    var numFaces = nativeValueMesh.GetNumFaces();
                    nativeValueMesh.Colors = new List<System.Drawing.Color>();
                    for (int i = 0; i < numFaces; ++i)
                    {
                        nativeValueMesh.Colors.Add(rFunc());
                    }
                }
                else if (_currentMode == MeshColorizationTestMode.PerVertexColors)
                {
                    // One random color per vertex, so the list length matches `Vertices.Count`
                    // instead of the face count.
                    var numVerts = nativeValueMesh.Vertices.Count;
                    nativeValueMesh.Colors = new List<System.Drawing.Color>();
                    for (int i = 0; i < numVerts; ++i)
                    {
                        nativeValueMesh.Colors.Add(rFunc());
                    }
                }
                else if (_currentMode == MeshColorizationTestMode.PerFaceColorizer)
                {
                    // Fills `Values` instead of `Colors`, one random scalar per face.
                    var numFaces = nativeValueMesh.GetNumFaces();
                    nativeValueMesh.Values = new List<double>();
                    for (int i = 0; i < numFaces; ++i)
                    {
                        nativeValueMesh.Values.Add(dFunc());
                    }
                }
                else if (_currentMode == MeshColorizationTestMode.PerVertexColorizer)
                {
                    var numVerts = nativeValueMesh.Vertices.Count;
                    nativeValueMesh.Values = new List<double>();
                    for (int i = 0; i < numVerts; ++i)
                    {
                        nativeValueMesh.Values.Add(dFunc());
                    }
                }
            }

            // Call swap mesh
            meshToy.SwapMesh(nativeValueMesh);
        }

        #endregion

        /// <summary>
        /// Static, so the current mode and the random sequence are shared by all instances for the
        /// process lifetime.
        /// </summary>
        private static MeshColorizationTestMode _currentMode = MeshColorizationTestMode.ObjectColor;
        private static readonly Random _meshColorTestRand = new Random();
    }
}
