using GARSALIA.CAD;
using GARSALIA.Core;
using static GARSALIA.Core.UnitOfLength;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GARSALIA.Meshing
{
    /// <summary>
    /// Implementations are disposable, so whoever creates an instance owns it and disposes it when
    /// finished.
    /// </summary>
    public interface IMeshingOperations : IDisposable
    {
        /// <summary>
        /// Initialization is asynchronous and reports its outcome as a bool inside the task rather
        /// than as a separate status.
        /// </summary>
        Task<bool> Init();

        /// <summary>
        /// The export units are given per call, apart from the mesh itself, and the result is
        /// reported as a bool.
        /// </summary>
        bool ConvertMeshToSTL(NMesh nMesh, UnitType exportUnits, string path);

        /// <summary>
        /// Create a pass accumualtor, from your mesh point cloud.  
        /// A pass accumulator is an object that is filled with a series of 'pass' point clouds from
        /// mesh measurements.  The accumulator then can be used to generate a colorized version of the 
        /// reference model 
        /// </summary>
        /// <param name="meshOptsIn">The grid settings to create the mesh from</param>
        IMeshPassAccumulator CreatePassAccumulator(MeshCreationGridSettings meshOptsIn, CancellationTokenSource cancelToken = null);

        /// <summary>
        /// Makes an object that quickly can project points onto an NMesh
        /// </summary>
        /// <param name="meshIn">The mesh to project onto</param>
        IProjectableMesh CreateProjectableMesh(NMesh meshIn);

        /// <summary>
        /// Both meshes are plain NMesh, unlike the point comparison, which takes an NValueMesh
        /// reference.
        /// </summary>
        CreateMeshResult CompareTwoMeshes(NMesh refMesh, NMesh testMesh);

        /// <summary>
        /// Unlike the other cancellable calls, the token here has no default and must be passed.
        /// injectErrors is optional and defaults to null.
        /// </summary>
        CreateMeshResult ComparePointsAndMeshMakeColorMesh(NValueMesh refMesh, IList<NVector> points, CancellationTokenSource cancelToken, IList<double> injectErrors = null);
        /// <summary>
        /// Deviations travel in a separate list next to the points rather than inside each NPoint,
        /// so the two lists are supplied side by side.
        /// </summary>
        CreateMeshResult AssociateDeviationValuedPointsWithMesh(NMesh Mesh, IList<NPoint> Pts, IList<double> Devs);

        /// <summary>
        /// Bakes a CADModel into a mesh.  This allows you to convert an GARSALIA.CAD representation of an object
        /// into an GARSALIA.Core.NMesh.  
        /// 
        /// WARNING: Not all CAD objects can be successfully assimilated into NMesh.  The resultant deviation
        /// from nominal object will depend greatly on the object being measured and the user defined 
        /// descretization parameters.
        /// </summary>
        /// <param name="cadModel">CAD Model to convert to mesh</param>
        /// <param name="maxEdgeLength">Max length of edge on surface.  Defines how tesselated the model is</param>
        NMesh MakeMeshFromCAD(CADModel cadModel, UnitsProfile units, double maxEdgeLength, CancellationTokenSource cancelToken = null);

        /// <summary>
        /// Takes an existing point cloud and filters it to a bounding box
        /// </summary>
        IList<NPoint> FilterCloudToBox(NScannedPointCloud cloud, NVector minBound, NVector maxBound);

        /// <summary>
        /// Projects a given number of points onto a given mesh, generating the projected point,
        /// normal, and the distance between the projected points and points being projected.
        /// </summary>
        /// <param name="refMes">Mesh to project the points to</param>
        /// <param name="points">Points to project</param>
        List<PointAndNormal> ProjectPointsToMesh(NMesh refMes, IList<NVector> points);
    }
}
