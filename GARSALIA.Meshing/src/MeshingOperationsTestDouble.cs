/*
 * Provides an IMeshingOperations that does no meshing work. Each call returns at once with a fixed
 * answer: true, false, null, an empty list or mesh, or a successful result. Only CompareTwoMeshes
 * uses an input, wrapping refMesh in its result.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.Threading;
using GARSALIA.CAD;
using static GARSALIA.Core.UnitOfLength;

namespace GARSALIA.Meshing
{
    internal class MeshingOperationsTestDouble : IMeshingOperations
    {

        /// <summary>
        /// The task does nothing but return true, so awaiting Init always yields true.
        /// </summary>
        public Task<bool> Init()
        {
            return Task.Run(() =>
            {
                return true;
            });
        }

        public bool ConvertMeshToSTL(NMesh nMesh, UnitType exportUnits, string path)
        {
            return false;
        }

        /// <summary>
        /// cancelToken is ignored, and the accumulator keeps a reference to meshOptsIn, so later
        /// changes the caller makes to that object are visible to it.
        /// </summary>
        public IMeshPassAccumulator CreatePassAccumulator(MeshCreationGridSettings meshOptsIn, CancellationTokenSource cancelToken = null)
        {
            return new TestPassAccumulator(meshOptsIn);
        }

        /// <summary>
        /// Callers receive null here, not an empty mesh, and must handle that.
        /// </summary>
        public IProjectableMesh CreateProjectableMesh(NMesh meshIn)
        {
            return null;
        }

        public CreateMeshResult CompareTwoMeshes(NMesh refMesh, NMesh testMesh)
        {
            // testMesh is not read; the result is refMesh wrapped in a new NValueMesh and marked
            // successful.
            return new CreateMeshResult() { MeshResult = new NValueMesh(refMesh), Successful = true };
        }

        public NMesh MakeMeshFromCAD(CADModel cadModel, UnitsProfile units, double maxEdgeLength, CancellationTokenSource cancelToken = null)
        {
            return new NMesh();
        }

        public CreateMeshResult AssociateDeviationValuedPointsWithMesh(NMesh Mesh, IList<NPoint> Pts, IList<double> Devs)
        {
            return new CreateMeshResult() { MeshResult = new NValueMesh(), Successful = true };
        }

        public CreateMeshResult ComparePointsAndMeshMakeColorMesh(NValueMesh refMesh, IList<NVector> points, CancellationTokenSource cancelToken, IList<double> injectErrors = null)
        {
            return new CreateMeshResult() { MeshResult = new NValueMesh(), Successful = true };
        }

        /// <summary>
        /// Returns an empty list for any input, so callers that walk the projected points loop zero
        /// times.
        /// </summary>
        public List<PointAndNormal> ProjectPointsToMesh(NMesh refMes, IList<NVector> points)
        {
            return new List<PointAndNormal>();
        }

        public void Dispose()
        {

        }


        public IList<NPoint> FilterCloudToBox(NScannedPointCloud cloud, NVector minBound, NVector maxBound)
        {
            return new List<NPoint>();
        }
    }
}
