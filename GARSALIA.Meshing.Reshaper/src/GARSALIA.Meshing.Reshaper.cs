/*
 * Converts meshes to binary STL files and prepares scanned point clouds for grid-based meshing.
 * ReshaperMesh's static helper turns an NMesh into a polyhedron, scales it about the origin,
 * recomputes normals and saves it. GridPass holds one cloud and its grid settings and records its
 * progress in boolean flags. The constructor sets HasCloudInput only for clouds with at least 20
 * points. GenerateStripeFilterArray fills FilteredStripeArray, and GenerateMiniGrid reads that
 * array to fill a new grid table. The two steps must therefore run in that order.
 */
using System;
using System.IO;
using System.Composition;

using GARSALIA.Logging;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Meshing;

using GARSALIA.CAD;
using Poly = ZalviRio.Mesh.IMGPolyhedron;
using GARSALIA.Reshaper.Common;
using ZalviRio.Math;

namespace GARSALIA.Meshing.Reshaper
{
    //---------------------------------------
    // Implementation of Meshing
    //
    // Meshing purpose: Generating meshes consumable by Reshaper
    //---------------------------------------

    internal class ReshaperMesh: NValueMesh, IDisposable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ReshaperMesh");
        public static bool ConvertMeshToStl(NMesh inputMesh, string stlPath, double scale)
        {
            // If conversion yields null, the method returns false before writing anything at
            // stlPath.
            Poly pMesh = Operations.ConvertNMeshToPoly(inputMesh, null);
            if (pMesh == null)
            {
                // Conversion wasn't successful - maybe invalid mesh?
                return false;
            }
            // Must scale to meters
            IMMatrix3x4 scaleOp = new MMatrix3x4();
            // Uniform scaling about the origin. For example, with scale 0.001 a vertex at (1000,
            // 0, 0) moves to (1, 0, 0).
            scaleOp.InitScale(new ZalviRio.Point.MGPointT<double>(0, 0, 0), scale);
            pMesh.Transform(scaleOp);
            // Need to ensure that we have vertex-averaged normals for correct export to STL
            pMesh.NormalCompressedUpdate(7);
            pMesh.SaveStlBin(stlPath, null, false);
            return true;
        }

        private void InnerDispose()
        {
            // Both Dispose and the finalizer route here. After Dispose runs, the finalizer is not
            // run later for this object.
            GC.SuppressFinalize(this);
        }

        // Implement IDisposable.
        public void Dispose()
        {
            InnerDispose();
        }

        ~ReshaperMesh()
        {
           InnerDispose();
        }
    }

    internal class GridPass
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GridPass");

        public bool HasCloudInput { get; set; }
        public bool IsPassValid { get; set; }
        public bool HasFilteredStripes { get; set; }
        public bool HasMiniGrid { get; set; }
        public bool AlreadyInAccumulator { get; set; }
        public bool AlreadyInGridManager { get; set; }
        public MeshCreationGridSettings GridPassMeshOpts { get; set; }
        public NScannedPointCloud GridPassNCloud { get; set; }
        public IList<ZalviRio.Scanner.IMStripeData> FilteredStripeArray;
        public ZalviRio.Scanner.IMIGridTable MiniGridManager;

        public GridPass(NScannedPointCloud cloudIn, MeshCreationGridSettings MeshOpsIn, System.Threading.CancellationTokenSource cancelToken)
        {
            GridPassNCloud = cloudIn;
            GridPassMeshOpts = MeshOpsIn;
            HasCloudInput = false;
            HasFilteredStripes = false;
            HasMiniGrid = false;
            IsPassValid = false;
            // A cloud with fewer than 20 points leaves every flag false, so the pass never counts
            // as usable input.
            if (cloudIn.ComputePointCount() < 20)
            {
                return;
            }
            HasCloudInput = true;
        }

        // Uses cloudIn, MeshOpsIn, and sets FliteredStripeArray
        // - Receives Cancellation Token from parent
        public bool GenerateStripeFilterArray(System.Threading.CancellationTokenSource cancelToken)
        {
            // FilteredStripeArray is filled through the out parameter. On failure
            // HasFilteredStripes stays false.
            if (!Operations.ConvertNScannedPointCloudToFilteredStripeArray(GridPassNCloud, GridPassMeshOpts, out FilteredStripeArray, cancelToken))
            {
                return false;
            }
            HasFilteredStripes = true;
            return true;
        }

        // Uses filteredStripeArray, MeshOpsIn, and sets MiniGridManager
        // - Receives Cancellation Token from parent
        public bool GenerateMiniGrid(System.Threading.CancellationTokenSource cancelToken) // Uses filteredStripeArray, MeshOpsIn, and sets MiniGridManager
        {
            ZalviRio.Scanner.MIGridTableStatic IMGridTableManager = new ZalviRio.Scanner.MIGridTableStatic();

            // Flags are OR-ed together; the inner parentheses do not change the combined value.
            ZalviRio.Scanner.MGridOptionFlags meshOptFlags = ZalviRio.Scanner.MGridOptionFlags.OPT_FORCE_GRID_CONNECTIVITY |
                ZalviRio.Scanner.MGridOptionFlags.OPT_ALLOW_KNOWN_NEGATIVE_ANGLE_TO_FORM_TRIANGLES |
                (ZalviRio.Scanner.MGridOptionFlags.OPT_USE_SIZE_TEST |
                ZalviRio.Scanner.MGridOptionFlags.OPT_USE_ANGLE_TEST) |
                ZalviRio.Scanner.MGridOptionFlags.OPT_USE_RELAX_ANGLE_TEST;

            double primaryGridSize = GridPassMeshOpts.GridSize;
            // Sizes are derived from GridSize. For example, GridSize 0.5 gives 1.0 for the primary
            // options and 2.5 for the hole size, while the table itself is created at 0.5.
            double secondaryGridSize = primaryGridSize * 2.0;
            double minEdgeSize = 8;
            int meshGridConnectLimit = 1;
            int divisionFactor = 5;

            ZalviRio.Scanner.IMGridOptions OptManager = new ZalviRio.Scanner.MGridOptions();

            OptManager.SetOptionFlags(meshOptFlags);

            OptManager.SetPrimaryOptions(secondaryGridSize, minEdgeSize, divisionFactor, meshGridConnectLimit);
            OptManager.SetHoleSize(primaryGridSize * 5);

            // This replaces any earlier MiniGridManager, even if adding stripes below later fails.
            MiniGridManager = IMGridTableManager.Create(primaryGridSize, OptManager);

            // If adding the stripes fails, the method returns false before HasMiniGrid and
            // IsPassValid are set, so both keep their current values.
            if (!Operations.AddFilteredStripeArrayToGridManager(FilteredStripeArray, MiniGridManager, cancelToken))
            {
                return false;
            }
            HasMiniGrid = true;
            IsPassValid = true;
            return true;
        }
    }
}
