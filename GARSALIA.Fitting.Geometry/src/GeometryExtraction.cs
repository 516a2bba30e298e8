/*
 * Fits a measured geometry to world points that lie near a nominal geometry, working in the
 * nominal's own frame. The constructor copies the nominal, and SetData maps each world point into
 * that frame through the inverse of its frame. A subclass's ExtractGeometry then crops the points
 * to its GetBoundingBoxInNominal box and applies the static shape filters, which assume the shape
 * sits at the frame origin or along its z axis. It then fits the remaining points and maps the
 * result and the points back to world through the nominal frame.
 */
using GARSALIA.Core;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Fitting.Geometry
{
    public abstract class GeometryExtraction
    {
        /// <summary>
        /// Result fields are public and written only by a subclass's ExtractGeometry; before a
        /// successful run they keep their previous values.
        /// </summary>
        public GeometryBase extractedGeometryInWorld;
        public FitResults extractionResults;
        public List<double> extractionFitErrors;

        public List<NPoint> extractionPointsInWorld;
        public List<NPoint> extractionPointsInWorldForGDT;

        protected readonly GeometryBase nominalGeometry;
        /// <summary>
        /// Stays null until SetData is called, so SetData must run before
        /// FilterPointsInNominalToLocalBoundingBox or ExtractGeometry.
        /// </summary>
        protected List<NPoint> pointsInNominalGeom;

        public double ExtractionTolerance { get; set; } = 0.01;
        public double OutlierSigmaTolerance { get; set; } = 3.0;
        public int MaxPointCountInFit { get; set; } = 1000;
        public double CriticalSizeFactor { get; set; } = 0.2;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GeometryExtraction");

        #region CTOR
        public GeometryExtraction(GeometryBase nominalGeometryInWorld)
        {
            // Every later frame transform and bounding box uses this copy, not the caller's
            // object.
            nominalGeometry = nominalGeometryInWorld.MakeCopy();
        }
        #endregion

        #region ACCESSORS

        /// <summary>
        /// Grows the nominal-frame box by ExtractionTolerance along each axis, then maps it into
        /// world with the nominal frame's scaling transform; it returns null whenever the subclass
        /// supplies no box, as the base version does.
        /// </summary>
        public BoundingBox GetBoundingBoxInWorld()
        {
            var boxInNominal = GetBoundingBoxInNominal();
            if (boxInNominal == null) { return null; }
            boxInNominal.Grow(new NFreeVector(ExtractionTolerance, ExtractionTolerance, ExtractionTolerance));
            boxInNominal.Map(nominalGeometry.Frame.ToScalingTransform());
            return boxInNominal;
        }

        public void SetData(IEnumerable<NPoint> filteredPointsInWorld)
        {
            pointsInNominalGeom = new List<NPoint>();
            // The inverted frame maps world coordinates into nominal coordinates; it is computed
            // once and applied to every point.
            var worldToNominalFrame = !nominalGeometry.Frame;
            foreach (var aPtInWorld in filteredPointsInWorld)
            {
                pointsInNominalGeom.Add(worldToNominalFrame * aPtInWorld);
            }
        }

        /// <summary>
        /// Replaces the stored points with only those inside the subclass's nominal box, so the
        /// later shape filters scan fewer points; it needs a non-null box.
        /// </summary>
        public void FilterPointsInNominalToLocalBoundingBox()
        {
            var nominalBoundingBox = GetBoundingBoxInNominal();
            var filteredPts = new List<NPoint>();
            foreach (var ptInNominal in pointsInNominalGeom)
            {
                if (nominalBoundingBox.IsPointInBox(ptInNominal))
                {
                    filteredPts.Add(ptInNominal);
                }
            }
            pointsInNominalGeom = filteredPts;
        }

        /// <summary>
        /// The base reports failure, and each subclass overrides this with its own fit.
        /// </summary>
        public virtual bool ExtractGeometry()
        {
            return false;
        }

        /// <summary>
        /// Resets every result except extractedGeometryInWorld.
        /// </summary>
        protected void ClearResults()
        {
            extractionResults = null;
            extractionFitErrors = null;
            extractionPointsInWorld = null;
            extractionPointsInWorldForGDT = null;
        }

        #endregion

        /// <summary>
        /// Both bounds are inclusive, and only z is tested, so this keeps a slab parallel to the
        /// frame's XY plane.
        /// </summary>
        public static List<NPoint> FilterToPlane(List<NPoint> ptsInPlane, double minZ, double maxZ) =>
            ptsInPlane.Where(nPoint => nPoint.z >= minZ && nPoint.z <= maxZ).ToList();

        /// <summary>
        /// For example, planeZ 0 and planarTol 0.01 keep points with z from -0.01 to 0.01.
        /// </summary>
        public static List<NPoint> FilterToPlaneByTolerance(List<NPoint> ptsInPlane, double planeZ, double planarTol) =>
            GeometryExtraction.FilterToPlane(ptsInPlane, planeZ - planarTol, planeZ + planarTol);

        /// <summary>
        /// Keeps points whose distance from the frame's z axis lies in [radialMin, radialMax],
        /// whatever their z; comparing squared values avoids a square root per point.
        /// </summary>
        public static List<NPoint> FilterToCylinder(IList<NPoint> ptsInCylinder, double radialMin, double radialMax)
        {
            var rMinSq = radialMin * radialMin;
            var rMaxSq = radialMax * radialMax;
            var ptsInCyl = new List<NPoint>();
            foreach (var nPoint in ptsInCylinder)
            {
                var radialDistSq = nPoint.x * nPoint.x + nPoint.y * nPoint.y;
                if (radialDistSq >= rMinSq && radialDistSq <= rMaxSq)
                {
                    ptsInCyl.Add(nPoint);
                }
            }
            return ptsInCyl;
        }

        public static List<NPoint> FilterToCylinderByTolerance(List<NPoint> ptsInCylinder, double radius, double radialTol)
        {
            return GeometryExtraction.FilterToCylinder(ptsInCylinder, radius - radialTol, radius + radialTol);
        }

        /// <summary>
        /// Keeps a spherical shell around the origin: with radius 5 and tolerance 0.1, a point at
        /// distance 4.95 passes and one at 5.2 is dropped.
        /// </summary>
        public static List<NPoint> FilterToSphere(List<NPoint> ptsInSphere, double radius, double radialTolerance)
        {
            var inSphere = new List<NPoint>();
            foreach (var nPoint in ptsInSphere)
            {
                var sphereDist = nPoint.ToNVector().Length();
                var sphereRadialDist = Math.Abs(sphereDist - radius);
                if (sphereRadialDist <= radialTolerance)
                {
                    inSphere.Add(nPoint);
                }
            }
            return inSphere;
        }

        /// <summary>
        /// Keeps the solid ball of the given radius around the origin, boundary included, comparing
        /// squared lengths.
        /// </summary>
        public static List<NPoint> FilterWithinSphere(IList<NPoint> ptsInSphere, double radius)
        {
            var rad2 = radius * radius;
            return ptsInSphere
                .Select(nPoint => new {nPoint, dist = nPoint.SquaredLength()})
                .Where(n => n.dist <= rad2)
                .Select(n => n.nPoint)
                .ToList();
        }

        /// <summary>
        /// The points and projectionPlane must be in the same frame, because each point is
        /// projected onto the plane, when one is given, before it is added to the fit.
        /// </summary>
        public static void PushDataIntoFit(List<NPoint> data, GeometryFit fit, int maxPts = 0,
                                           GARSALIA.Geometry.Plane projectionPlane = null)
        {
            foreach (var nPoint in data.GetLimitedSubset(maxPts))
            {
                var point = nPoint.ToNVector();
                if (projectionPlane != null)
                {
                    point = projectionPlane.ProjectPointToPlane(point);
                }
                fit.points.Add(new FitPoint {pt = point});
            }
        }

        #region VIRTUALS

        protected virtual BoundingBox GetBoundingBoxInNominal()
        {
            return null;
        }

        #endregion
    }
}
