using GARSALIA.Core;
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Meshing
{
    /// <summary>
    /// An object that can build and cache a mesh projection grid to project points to a given mesh
    /// </summary>
    public interface IProjectableMesh
    {
        /// <summary>
        /// Initializes the projectable mesh, using the parameters
        /// </summary>
        /// <returns>True if the init has succeeded</returns>
        bool PrepareMesh();

        /// <summary>
        /// Projects a single point to the mesh, storing the projected point and normal in the given point and normal object
        /// </summary>
        /// <param name="point">Point to project</param>
        /// <param name="projected">Returns with the projected point and normal at the point</param>
        /// <returns>True if the operation succeeded</returns>
        bool MeshProjectPoint(NVector point, PointAndNormal projected, CancellationTokenSource cancelToken = null);

        // A variant of MeshProjectPoint that acts on arrays of points.
        bool MeshProjectPoints(IList<NVector> points, ref List<PointAndNormal> ptNorms, CancellationTokenSource cancelToken = null);
    }
}
