/*
 * Extracts a plane that in its nominal frame is z = 0, bounded by an XY polygon. Points are
 * cropped to a thin box over the polygon's extent, kept within ExtractionTolerance of z = 0, and,
 * when the polygon has at least three vertices, kept only if inside it. They are then fitted, with
 * one outlier pass and a refit. The fitted plane takes its boundary from the fit, and the fit's
 * points are mapped back to world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Fitting.Geometry
{
    public class PlaneExtraction : GeometryExtraction
    {
        public PlaneExtraction(BoundedPlane nominalGeometry) : base(nominalGeometry) {}

        public BoundedPlane typedNominal => this.nominalGeometry as BoundedPlane;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PlaneExtraction");

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            // An empty boundary list yields no box.
            if (this.typedNominal.BoundingXYPointsInPlaneFrame?.Count < 1)
            {
                return null;
            }
            // The x and y extents come from the boundary points, and z is overwritten so the box
            // is a slab 2 × ExtractionTolerance thick.
            typedNominal.BoundingXYPointsInPlaneFrame.GetMinMaxComponents(out var ptMin, out var ptMax);
            ptMin.z = -this.ExtractionTolerance;
            ptMax.z = this.ExtractionTolerance;
            return new BoundingBox(ptMin, ptMax);
        }

        public override bool ExtractGeometry()
        {
            this.FilterPointsInNominalToLocalBoundingBox();

            var ptsInPlane = GeometryExtraction.FilterToPlaneByTolerance(this.pointsInNominalGeom, 0, this.ExtractionTolerance);

            // A polygon needs at least three vertices; with fewer, only the box and slab filters
            // apply.
            if (typedNominal.BoundingXYPointsInPlaneFrame?.Count > 2)
            {
                var ptAnalyzer = new PointAnalyzer(typedNominal.BoundingXYPointsInPlaneFrame);
                var ptsInBounds =
                    ptsInPlane.Where(planePt => ptAnalyzer.IsPointInPolygon(planePt.GetXYNVector())).ToList();
                logger.Debug($"before bounding {ptsInPlane.Count}, after {ptsInBounds.Count}");
                ptsInPlane = ptsInBounds;
            }


            var fit = new PlaneFit();
            var initialGeom = new GARSALIA.Geometry.Plane();
            GeometryExtraction.PushDataIntoFit(ptsInPlane, fit, this.MaxPointCountInFit);
            fit.SetParamsFromGeometry(initialGeom);
            // Gives the fit the default plane's z axis as its preferred normal direction.
            fit.SetDesiredPlaneDirection(initialGeom.Frame.GetZAxis());
            if (!fit.RunFit(null))
            {
                return false;
            }
            var outlierCount = fit.RemoveOutliers(this.OutlierSigmaTolerance);
            if (outlierCount > 0)
            {
                logger.Debug($"Extraction Plane - rejected {outlierCount}");
                if (!fit.RunFit(null))
                {
                    return false;
                }
            }

            // Coverage is only logged, so it never makes the extraction fail.
            logger.Info($"plane extraction COVERAGE = {fit.GetCoverageFactor()}");

            var fitGeom = fit.GetGeometryFromParams() as BoundedPlane;
            fitGeom.Frame = this.nominalGeometry.Frame * fitGeom.Frame;
            // The extracted plane's boundary is taken from the fit, not copied from the nominal.
            fitGeom.BoundingXYPointsInPlaneFrame = fit.GetBoundingPoints();
            this.extractedGeometryInWorld = fitGeom;

            this.extractionFitErrors = fit.GetErrors().ToList();
            this.extractionResults = fit.GetFitResults();
            // The world points are read back from the fit's own point list rather than from
            // ptsInPlane.
            var fitPts = fit.GetPoints();
            this.extractionPointsInWorld = new List<NPoint>();
            foreach (var nVector in fitPts)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * nVector));
            }
            this.extractionPointsInWorldForGDT = this.extractionPointsInWorld;
            return true;
        }
    }
}
