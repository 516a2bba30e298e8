/*
 * Projects points onto a fixed triangle mesh and returns, for each projected point, its position
 * and a unit normal taken from the kernel's inspection output. The constructor only stores the
 * NMesh. PrepareMesh converts it into the kernel polyhedron ProjPoly, and both projection methods
 * read ProjPoly, so PrepareMesh has to run and return true before either is called. Each
 * projection converts its input to a kernel cloud and runs CompareInspectWithMesh against
 * ProjPoly. The GARSALIAExt bridge then unpacks the result into parallel arrays of deviations,
 * projected points and normals, and only the points and normals are read.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Math;
using ZalviRio.Mesh;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Reshaper.Common;
using ZalviRio.Point;
using GARSALIA.NRKRSHExt;

namespace GARSALIA.Meshing.Reshaper
{
    internal class ProjectionMesh : IProjectableMesh
    {
        private NMesh ProjMesh { get; set; }
        /// <summary>
        /// Null until PrepareMesh runs; each PrepareMesh call replaces it with a fresh conversion
        /// of ProjMesh.
        /// </summary>
        private IMGPolyhedron ProjPoly { get; set; }

        public ProjectionMesh(NMesh meshIn)
        {
            ProjMesh = meshIn;
        }
        public bool PrepareMesh()
        {
            ProjPoly = GARSALIA.Reshaper.Common.Operations.ConvertNMeshToPoly(ProjMesh);
            // The null test comes first so that IsDisposed and GetTriangleNumber are never called
            // on null. A conversion that yields no triangles counts as a failure, the same as a
            // missing polyhedron.
            if (ProjPoly == null || (ProjPoly != null && ProjPoly.IsDisposed) || ProjPoly.GetTriangleNumber() < 1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The result is written into the projected argument; the bool reports whether a point
        /// was placed on the mesh.
        /// </summary>
        public bool MeshProjectPoint(NVector point, PointAndNormal projected,CancellationTokenSource cancelToken = null)
        {
            // The single point is wrapped in a one-element list so that the list-based cloud
            // conversion and the same kernel pipeline as MeshProjectPoints can be reused.
            List <NVector> listPoints = new List<NVector>();
            MGCloud inputCloud = new MGCloud();
            listPoints.Add(point);
            inputCloud = GARSALIA.Reshaper.Common.Operations.ConvertNVectorListToGCloud(listPoints);
            IMGCloud projectedCloud = new MGCloud();
                
            projectedCloud = inputCloud.CompareInspectWithMesh(ProjPoly, 10e5f, 12);

            GARSALIAExt bridge = new GARSALIAExt();
            MULongIndex siz = projectedCloud.GetNumber();
            // The three arrays are sized from the projected cloud's count, so the bridge can fill
            // one entry per point in that cloud.
            double[] dev = new double[(ulong)siz];
            MGPointT<double>[] proj = new MGPointT<double>[(ulong)siz];
            MGVectorT<double>[] proNm = new MGVectorT<double>[(ulong)siz];
            double mx = 0.0;
            double mn = 0.0;
            // Cancellation is checked only once, before the bridge unpacks the results; a
            // requested cancellation throws OperationCanceledException instead of returning false.
            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }
            bridge.GetDeviationValPointsAndNormalTri(projectedCloud, dev, proj, proNm, ref mx, ref mn);
            // An empty projected cloud means nothing was placed on the mesh. In that case
            // projected is left untouched and false is returned.
            if ((ulong)projectedCloud.GetNumber() < 1ul)
            {
                return false;
            }
            // Only the first entry is read, because a single point was submitted.
            projected.point = new NVector(proj[0].X, proj[0].Y, proj[0].Z);
            projected.normal = new NUnitVector(proNm[0].X, proNm[0].Y, proNm[0].Z);
            return true;
        }
        public bool MeshProjectPoints(IList<NVector> points, ref List<PointAndNormal> ptNorms, CancellationTokenSource cancelToken = null)
        {
            // Because ptNorms is passed by ref, the caller's variable already refers to this new
            // list while it is filled. A cancellation part-way through therefore leaves the caller
            // holding the entries added so far.
            ptNorms = new List<PointAndNormal>();
            MGCloud inputCloud = new MGCloud();
            inputCloud = GARSALIA.Reshaper.Common.Operations.ConvertNVectorListToGCloud(points);
            IMGCloud projectedCloud = new MGCloud();

            projectedCloud = inputCloud.CompareInspectWithMesh(ProjPoly, 10e5f, 12);

            GARSALIAExt bridge = new GARSALIAExt();
            MULongIndex siz = projectedCloud.GetNumber();

            double[] dev = new double[(ulong)siz];
            MGPointT<double>[] proj = new MGPointT<double>[(ulong)siz];
            MGVectorT<double>[] proNm = new MGVectorT<double>[(ulong)siz];
            double mx = 0.0;
            double mn = 0.0;

            bridge.GetDeviationValPointsAndNormalTri(projectedCloud, dev, proj, proNm, ref mx, ref mn);

            // The number of results follows the projected cloud's count, not points.Count, and
            // results are matched to inputs only by position.
            for (uint i = 0; i < (ulong)projectedCloud.GetNumber(); ++i)
            {
                // Cancellation is polled once per result entry, after the kernel projection and
                // the bridge unpacking have already finished.
                if (cancelToken != null)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
                PointAndNormal pointAndNormal = new PointAndNormal();
                pointAndNormal.point = new NVector(proj[i].X, proj[i].Y, proj[i].Z);
                pointAndNormal.normal = new NUnitVector(proNm[i].X, proNm[i].Y, proNm[i].Z);
                ptNorms.Add(pointAndNormal);
            }
            // True is returned whenever no exception escapes, even when the list is empty.
            return true;
        }
    }
}
