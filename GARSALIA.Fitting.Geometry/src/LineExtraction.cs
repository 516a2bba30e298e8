/*
 * Extracts a line that in its nominal frame starts at the origin and runs along +z for the nominal
 * length. Points are cropped to a square box around that segment and then to a round tube of
 * radius ExtractionTolerance. They can be projected onto an optional plane, then fitted, and
 * refitted after one pass of outlier removal. The fitted line and the tube points are mapped back
 * to world.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Fitting.Geometry
{
    public class LineExtraction : GeometryExtraction
    {
        /// <summary>
        /// Optional and given in world coordinates; ExtractGeometry re-expresses it in the nominal
        /// frame before projecting.
        /// </summary>
        public GARSALIA.Geometry.Plane projectionPlaneInWorld;

        public LineExtraction(GeometryBase nominalGeometryInWorld) : base(nominalGeometryInWorld) {}

        public GARSALIA.Geometry.Line typedNominal => nominalGeometry as GARSALIA.Geometry.Line;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LineExtraction");

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            // The box is a square cross-section of ±ExtractionTolerance around the z axis, running
            // from z 0 to the nominal length.
            return new BoundingBox(
                new NPoint(-this.ExtractionTolerance, -this.ExtractionTolerance, 0),
                new NPoint(this.ExtractionTolerance, this.ExtractionTolerance, this.typedNominal.Length));
        }

        public override bool ExtractGeometry()
        {
            this.FilterPointsInNominalToLocalBoundingBox();

            // The tube is tighter than the square box, whose corners lie farther out: with
            // tolerance 0.01, a point at x = y = 0.009 is about 0.0127 from the axis and is
            // dropped.
            var ptsInCyl = GeometryExtraction.FilterToCylinder(this.pointsInNominalGeom, 0, this.ExtractionTolerance);

            GARSALIA.Geometry.Plane projectionPlane = null;
            if (this.projectionPlaneInWorld != null)
            {
                // Composing the inverse nominal frame with the plane's world frame puts the plane
                // in the same nominal coordinates as the points.
                projectionPlane = new GARSALIA.Geometry.Plane(!this.nominalGeometry.Frame * this.projectionPlaneInWorld.Frame);
            }

            var fit = new LineFit();
            var initialGeom = new GARSALIA.Geometry.Line();
            GeometryExtraction.PushDataIntoFit(ptsInCyl, fit, this.MaxPointCountInFit, projectionPlane);
            fit.SetParamsFromGeometry(initialGeom);
            if (!fit.RunFit(null))
            {
                return false;
            }

            // Only one removal pass is made, and the line is refitted only when at least one point
            // was rejected.
            var outlierCount = fit.RemoveOutliers(this.OutlierSigmaTolerance);
            if (outlierCount > 0)
            {
                logger.Debug($"Extraction Line - rejected {outlierCount}");
                if (!fit.RunFit(null))
                {
                    return false;
                }
            }

            var fitGeom = fit.GetGeometryFromParams() as GARSALIA.Geometry.Line;
            // The fit ran in nominal coordinates, so composing with the nominal frame turns the
            // line into world coordinates.
            fitGeom.Frame = this.nominalGeometry.Frame * fitGeom.Frame;
            this.extractedGeometryInWorld = fitGeom;

            this.extractionFitErrors = fit.GetErrors().ToList();
            this.extractionResults = fit.GetFitResults();
            this.extractionPointsInWorld = new List<NPoint>();
            // These are the tube points before projection, so they include any points the fit
            // rejected as outliers and are not limited to MaxPointCountInFit.
            foreach (var nPoint in ptsInCyl)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * nPoint));
            }
            this.extractionPointsInWorldForGDT = this.extractionPointsInWorld;
            return true;
        }
    }
}
