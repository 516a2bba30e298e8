/*
 * Stands in for a pass accumulator. It keeps the grid settings object it was built with, every
 * bool operation returns false without doing any work, and ApplyMeshSettings does nothing.
 */
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;

namespace GARSALIA.Meshing
{
    internal class TestPassAccumulator:IMeshPassAccumulator
    {
        /// <summary>
        /// Holds the same MeshCreationGridSettings reference that CreatePassAccumulator passed in.
        /// Edits to that object elsewhere show up here, and ApplyMeshSettings leaves this property
        /// unchanged.
        /// </summary>
        public MeshCreationGridSettings gridOpts { get; set; }

        public TestPassAccumulator(MeshCreationGridSettings meshOptsIn)
        {
            gridOpts = meshOptsIn;
        }

        public bool AddPassToAccumulator(NScannedPointCloud cloud, CancellationTokenSource cancelToken)
        {
            return false;
        }

        public bool GetOutputMesh(NValueMesh mesh, CancellationTokenSource cancelToken)
        {
            return false;
        }

        public bool GetGridCloud(List<NPoint> pts, CancellationTokenSource cancelToken)
        {
            return false;
        }

        public bool TransformMeshAccumulator(NScalingTransform delta)
        {
            return false;
        }

        /// <summary>
        /// MeshOutput and ReasonForFailure are left as the caller passed them; only the false
        /// result reports the outcome.
        /// </summary>
        public bool CreateGeneralMesh(List<NPoint> PointsIn, double MaxTriangleSize, double SmallestHoleDia, bool Finalize, ref NValueMesh MeshOutput, ref string ReasonForFailure, CancellationTokenSource cancelToken)
        {
            return false;
        }

        public void ApplyMeshSettings(MeshCreationGridSettings newSettings)
        {
            
        }
    }
}
