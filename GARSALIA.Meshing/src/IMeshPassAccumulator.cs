/*
 * Defines the contract for an object that takes scanned point-cloud passes and yields meshes or
 * grid points. Every operation except ApplyMeshSettings reports its outcome as a bool, and the
 * longer ones accept a CancellationTokenSource.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using static GARSALIA.Core.UnitOfLength;
using System.Threading;

namespace GARSALIA.Meshing
{
    public interface IMeshPassAccumulator
    {
        bool AddPassToAccumulator(NScannedPointCloud cloud, CancellationTokenSource cancelToken);

        bool GetOutputMesh(NValueMesh mesh, CancellationTokenSource cancelToken);

        bool GetGridCloud(List<NPoint> pts, CancellationTokenSource cancelToken);
        bool TransformMeshAccumulator(NScalingTransform delta);

        /// <summary>
        /// The mesh and the failure text come back through the ref parameters, alongside the bool
        /// result.
        /// </summary>
        bool CreateGeneralMesh(List<NPoint> PointsIn, double MaxTriangleSize, double SmallestHoleDia, bool Finalize, ref NValueMesh MeshOutput, ref String ReasonForFailure, CancellationTokenSource cancelToken);

        void ApplyMeshSettings(MeshCreationGridSettings newSettings);
    }
}
