/*
 * Implements the meshing operations on top of the ZalviRio kernel and is exported through MEF as a
 * shared instance. Init activates the kernel licence on a worker thread, and Dispose or the
 * finalizer releases it again; none of the other methods checks _initialized. Most operations
 * follow one pattern. They convert an NMesh into a kernel polyhedron, and a list of vectors into a
 * kernel cloud, through the shared Operations helpers. They then run a kernel comparison or
 * projection and copy the output back into NValueMesh or PointAndNormal values. The checks made
 * here report failure through an unsuccessful CreateMeshResult, false or an empty list rather than
 * by throwing.
 */
using System;
using System.Collections.Generic;
using System.Composition;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Meshing;
using GARSALIA.NRKRSHExt;
using GARSALIA.Reshaper.Common;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.Security;

namespace GARSALIA.Meshing.Reshaper
{
    /// <summary>
    /// With [Shared], MEF gives every importer the same instance, so importers share the
    /// _initialized and _disposed flags.
    /// </summary>
    [Export(typeof(IMeshingOperations))]
    [Shared]
    internal class ReshaperMeshingOperations : IMeshingOperations, IDisposable
    {
        /// <summary>
        /// Written by Init's worker task; once it is true, Init stops activating.
        /// </summary>
        bool _initialized;
        bool _disposed;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GridMesh");

        /// <summary>
        /// Call to init
        /// </summary>
        /// <returns>Async boolean status</returns>
        public Task<bool> Init()
        {
            // Once an activation has succeeded, later calls report success without activating
            // again; until then each call activates and reports that result.
            if (_initialized)
            {
                // A task is returned even on this path, so callers await Init the same way whether
                // or not activation runs.
                return Task.Run(() => { return true; });
            }

            return Task.Run(() =>
            {
                MActiveLicenseInfo info = new MActiveLicenseInfo();
                MEActiveLicenseReturn result = new MLicense().ActiveLicense(null, null, ref info);
                new MGPolyhedron();
                // This is written on a thread-pool thread. Two Init calls made before the first
                // task finishes therefore both run activation.
                _initialized = result == MEActiveLicenseReturn.enumActiveLicenseReturnActivationOK;
                return _initialized;
            });
        }

        /// <summary>
        /// Writes NMesh to Binary Stl file given a valid full path
        /// </summary>
        /// <returns>boolean true if success</returns>
        public bool ConvertMeshToSTL(NMesh nMesh, UnitOfLength.UnitType exportUnits, string path)
        {
            bool result = false;
            // The factor converts from millimetres to exportUnits, so the NMesh coordinates are
            // treated as millimetres and scaled on write.
            double scaleFactor = UnitOfLength.GetConversionFactor(UnitOfLength.UnitType.Millimeter, exportUnits);
            try
            {
                // Any exception from the writer is swallowed, so false covers both a failed write
                // and a thrown error.
                result = ReshaperMesh.ConvertMeshToStl(nMesh, path, scaleFactor);
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Passes handle to details of how to create mesh
        /// </summary>
        /// <returns>IMeshPassAccumulator Passes base handle to common interface, implementation takes what it wants.</returns>
        public IMeshPassAccumulator CreatePassAccumulator(MeshCreationGridSettings meshOptsIn, CancellationTokenSource cancelToken = null)
        {
            return new GridMeshPassAccumulator(meshOptsIn);
        }


        /// <summary>
        /// Passes handle to reshaper to create meshing object
        /// </summary>
        /// <returns>IProjectableMesh Passes base handle to common interface, implementation takes what it wants.</returns>
        public IProjectableMesh CreateProjectableMesh(NMesh meshIn)
        {
            // The returned mesh is not converted yet; PrepareMesh has to succeed on it before its
            // projection methods are used.
            return new ProjectionMesh(meshIn);
        }

        /// <summary>
        /// Produces one signed value per vertex of refMesh: the distance from that vertex to its
        /// projection on testMesh, or NaN where the projection is rejected.
        /// </summary>
        public CreateMeshResult CompareTwoMeshes(NMesh refMesh, NMesh testMesh)
        {
            CreateMeshResult result = new CreateMeshResult()
            { MeshResult = new NValueMesh(refMesh), Successful = false };

            MGCloud gCResultCloud = new MGCloud();

            foreach (var n in refMesh.Vertices)
            {
                MGPointT<double> pt = new MGPointT<double>(n.x, n.y, n.z);
                gCResultCloud.AddPointInMemory(pt);
            }

            // Despite its name, this polyhedron is built from testMesh; the reference vertices are
            // the points projected onto it.
            IMGPolyhedron refPoly = GARSALIA.Reshaper.Common.Operations.ConvertNMeshToPoly(testMesh);

            // testCloud is built from gCResultCloud and projected, while gCResultCloud is read
            // afterwards as the original vertex positions.
            MGCloud testCloud = new MGCloud(gCResultCloud);
            string o;
            testCloud.ProjectOnPoly(refPoly,null,null,out o,null);

            // Index i addresses the original cloud, the projected cloud and refMesh.Normals alike.
            // The comparison therefore proceeds only when the counts agree; otherwise result stays
            // unsuccessful with no values added.
            if (gCResultCloud.GetNumber() != testCloud.GetNumber()
                || gCResultCloud.GetNumber() != (ulong)refMesh.Vertices.Count)
            {
                return result;
            }

            for (int i = 0; i < result.MeshResult.Vertices.Count; ++i)
            {
                MGCloudIterator it = new MGCloudIterator(gCResultCloud, (ulong)i);
                MGCloudIterator ittest = new MGCloudIterator(testCloud, (ulong)i);
                double err = 1.0;
                MGPointT<double> m = it.PointCoord();
                MGPointT<double> t = ittest.PointCoord();
                NVector mv = new NVector(m.X, m.Y, m.Z);
                // tv is the displacement from the reference vertex to its projection on the test
                // mesh.
                NVector tv = new NVector(t.X, t.Y, t.Z) - mv;

                err = tv.Length();
                NVector directerr = new NVector(tv);
                directerr.Normalize();
                NVector normNorm = new NVector(refMesh.Normals[i]); normNorm.Normalize();
                // A displacement against the vertex normal makes err negative, and the normal is
                // flipped so that the angle test compares against the normal on the displacement's
                // side. For example, a projection 0.05 away opposite the normal gives -0.05.
                if (tv.Dot(normNorm) < 0.0)
                {
                    err *= -1.0;
                    normNorm.Reverse();
                }

                // Displacements more than 60 away from the normal direction, as measured by
                // AngleBetweenIgnoreSign, are marked NaN instead of being reported as a deviation.
                if (tv.AngleBetweenIgnoreSign(normNorm) > 60.0)
                {
                    err = double.NaN;
                }
                // Distances beyond 0.2 either way also become NaN. A vertex projected 0.3 away
                // gets NaN, while one at -0.15 keeps -0.15.
                if (Math.Abs(err) > 0.2)
                {
                    err = double.NaN;
                }

                // Values are appended in vertex order, so Values[i] belongs to vertex i.
                result.MeshResult.Values.Add(err);
            }

            result.Successful = true;
            return result;
        }

        public CreateMeshResult AssociateDeviationValuedPointsWithMesh(NMesh Mesh, IList<NPoint> Pts, IList<double> Devs)
        {
            CreateMeshResult result = new CreateMeshResult()
            { MeshResult = new NValueMesh(), Successful = false };

            if (Mesh == null)
            {
                return result;
            }
            // Successful is set whatever the helper returns; only a null Mesh is reported as a
            // failure here.
            result.MeshResult = GARSALIA.Reshaper.Common.Operations.AssociateDeviationValuedPointsWithMesh(Mesh, Pts, Devs);

            result.Successful = true;
            return result;
        }

        public CreateMeshResult ComparePointsAndMeshMakeColorMesh(NValueMesh refMesh, IList<NVector> points, CancellationTokenSource cancelToken, IList<double> injectErrors = null)
        {
            // A non-null injectErrors turns on attaching those values to the point cloud as scores
            // before the comparison.
            bool bTestBetweenNNN = false;
            if (injectErrors != null)
            {
                bTestBetweenNNN = true;
            }
            CreateMeshResult result = new CreateMeshResult()
            { MeshResult = new NValueMesh(), Successful = false };
            
            if (refMesh == null)
            {
                return result;
            }

            IMGPolyhedron imgMesh = GARSALIA.Reshaper.Common.Operations.ConvertNMeshToPoly(refMesh);
            if (imgMesh == null || (imgMesh != null && imgMesh.IsDisposed) || imgMesh.GetTriangleNumber() < 1)
            {
                return result;
            }

            MGCloud comparedPtsWithErrCloud = new MGCloud();
            comparedPtsWithErrCloud = GARSALIA.Reshaper.Common.Operations.ConvertNVectorListToGCloud(points);

            // Fewer than five points, or a failed conversion, ends the call with an unsuccessful
            // result and an empty mesh.
            if (comparedPtsWithErrCloud == null || comparedPtsWithErrCloud.GetNumber()<5)
            {
                return result;
            }
            if (bTestBetweenNNN)
            {
                GARSALIAExt injector = new GARSALIAExt();
                // Scores are attached only after the size check has passed.
                injector.AddScoreValue(comparedPtsWithErrCloud, injectErrors);

            }

            float acceptableDeltaDistance = 9999f;

            RSProgressCancelHandler progHandler = new RSProgressCancelHandler(cancelToken, "Colorization", 10);
            IMGPolyhedron coloredMesh = new MGPolyhedron();
            try
            {
                // The kernel compares the mesh against the cloud with a distance limit of 9999,
                // the value 32 (1 << 5), the thermometer from progHandler and an argument of 5.
                // Any exception it throws is logged and ends the call unsuccessfully.
                coloredMesh = imgMesh.CompareInspectWithCloud(comparedPtsWithErrCloud, acceptableDeltaDistance, 1 << 5,
                    progHandler.GetThermometer(), null, null, 5, null); 
            }
            catch( Exception e)
            {
                logger.Error( String.Format("CompareInspectWithCloud - exception caught: {0}", e));
                return result;
            }
            

            // A null result, or coloured output with fewer than five triangles, counts as a
            // failure.
            if (coloredMesh == null || (coloredMesh != null && coloredMesh.GetTriangleNumber() < 5))
            {
                return result;
            }

            NValueMesh nValMesh = new NValueMesh();
            // If converting back into an NValueMesh fails, result stays unsuccessful with its
            // empty mesh.
            if (!GARSALIA.Reshaper.Common.Operations.ConvertPolyToNMesh(coloredMesh, ref nValMesh, true))
            {
                return result;
            }

            result.Successful = true;
            result.MeshResult = nValMesh;

            return result;
        }

        /// <summary>
        /// Given CAD makes from it a mesh for CreateProjectableMesh to import
        /// </summary>
        /// <returns>NMesh</returns>
        public NMesh MakeMeshFromCAD(CADModel cadModel, UnitsProfile units, double maxEdgeLength, CancellationTokenSource cancelToken = null)
        {
            CADTessellationParams cadTessellation = new CADTessellationParams();
            // Only the maximum triangle edge length is set; the other tessellation settings keep
            // their defaults, and the transform received in xf is not passed back.
            cadTessellation.MaxTriangleEdgeLength = maxEdgeLength;
            NTransform xf;
            return cadModel.CreateMeshFromCADTessellation(units, cadTessellation, true, IntPtr.Zero, out xf, cancelToken);
        }

        /// <summary>
        /// Follows the same steps as ProjectionMesh.MeshProjectPoints but converts refMes on every
        /// call and offers no cancellation. A null, disposed or triangle-less polyhedron yields an
        /// empty list.
        /// </summary>
        public List<PointAndNormal> ProjectPointsToMesh(NMesh refMes, IList<NVector> points)
        {
            List<PointAndNormal> returnList = new List<PointAndNormal>();

            IMGPolyhedron refPoly = GARSALIA.Reshaper.Common.Operations.ConvertNMeshToPoly(refMes);
            if (refPoly == null || (refPoly != null && refPoly.IsDisposed) || refPoly.GetTriangleNumber() < 1)
            {
                return returnList;
            }

            MGCloud pointsCloud = new MGCloud();
            pointsCloud = GARSALIA.Reshaper.Common.Operations.ConvertNVectorListToGCloud(points);
            IMGCloud projectedCloud = new MGCloud();
            
            projectedCloud = pointsCloud.CompareInspectWithMesh(refPoly, 10e5f, 12);

            GARSALIAExt bridge = new GARSALIAExt();
            MULongIndex siz = projectedCloud.GetNumber();
            double[] dev = new double[(ulong)siz];
            MGPointT<double> [] proj = new MGPointT<double>[(ulong)siz];
            MGVectorT<double>[] proNm = new MGVectorT<double>[(ulong)siz];
            double mx = 0.0;
            double mn = 0.0;

            bridge.GetDeviationValPointsAndNormalTri(projectedCloud, dev, proj, proNm, ref mx, ref mn);

            for (uint i = 0; i < (ulong)projectedCloud.GetNumber(); ++i)
            {
                PointAndNormal pointAndNormal = new PointAndNormal();
                pointAndNormal.point = new NVector(proj[i].X, proj[i].Y, proj[i].Z);
                pointAndNormal.normal = new NUnitVector(proNm[i].X, proNm[i].Y, proNm[i].Z);
                returnList.Add(pointAndNormal);
            }
            return returnList;
        }

        public void Dispose()
        {
            // The first call releases the licence; later calls find _disposed set and do nothing.
            Dispose(true);
        }

        ~ReshaperMeshingOperations()
        {
            // The finalizer releases the kernel licence when Dispose did not run before.
            MLicense mLicense = new MLicense();
            mLicense.ReleaseLicense();
            // Dispose(false) does no work, because only the disposing branch acts.
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose marks the object disposed and suppresses the finalizer, so it
        /// releases the kernel licence itself.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    new MLicense().ReleaseLicense();
                    _disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        public IList<NPoint> FilterCloudToBox(NScannedPointCloud cloud, NVector minBound, NVector maxBound)
        {
            // Box filtering is not provided here, and every call throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
