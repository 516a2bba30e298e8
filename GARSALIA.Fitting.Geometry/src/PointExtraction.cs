/*
 * Estimates a point as the centroid of the measured points captured near the nominal point, with
 * no iterative fit. Capture uses a ball of captureRadius or, when cylindricZone is set, a cylinder
 * along the nominal z axis. The per-point distances to the centroid serve as the fit errors and as
 * the source of the FitResults.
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
    public class PointExtraction : GeometryExtraction
    {
        /// <summary>
        /// When true, capture uses a z-axis cylinder, and when false a ball, both sized by the two
        /// fields below.
        /// </summary>
        public bool cylindricZone = false;
        public double captureRadius = 0.25;
        public double captureLength = 1.0;

        public PointExtraction(PointGeometry nominalGeometryInWorld) : base(nominalGeometryInWorld) {}

        public PointGeometry typedNominal => this.nominalGeometry as PointGeometry;

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            // The box is padded beyond the capture zone so cropping never cuts into it: radius
            // 0.25 gives a half-width of 0.375, and length 1.0 gives z up to ±1.1. In ball mode z
            // uses r instead.
            var r = this.captureRadius*1.5;
            var l = this.captureLength*1.1;
            NVector dim;
            if (this.cylindricZone)
            {
                dim = new NVector(r, r, l);
            }
            else
            {
                dim = new NVector(r, r, r);
            }
            var lowerCorner = new NVector(dim);
            lowerCorner.Reverse();
            return new BoundingBox(lowerCorner, dim);
        }

        public override bool ExtractGeometry()
        {
            this.FilterPointsInNominalToLocalBoundingBox();

            List<NPoint> pointsInRange;
            if (cylindricZone)
            {
                pointsInRange = GeometryExtraction.FilterToCylinder(this.pointsInNominalGeom, 0, this.captureRadius);
                // The cylinder spans z from -captureLength to +captureLength, so its total length
                // is twice captureLength.
                pointsInRange = GeometryExtraction.FilterToPlane(pointsInRange, -this.captureLength, this.captureLength);
            }
            else
            {
                pointsInRange = GeometryExtraction.FilterWithinSphere(this.pointsInNominalGeom, this.captureRadius);
            }
            // With nothing captured, it returns false and leaves the results from any earlier run
            // as they were.
            if (!pointsInRange.Any())
            {
                return false;
            }

            var ptsInSphere = pointsInRange.GetLimitedSubset(this.MaxPointCountInFit);

            // The centroid and the distances come from the limited subset, not from every captured
            // point.
            var avg = ptsInSphere.Avg().ToNPoint();
            var distsToAvg = ptsInSphere.Select(inSpherePt => inSpherePt.Distance(avg)).ToList();

            var fitGeom = new PointGeometry(avg.ToNVector(), null);
            fitGeom.Frame = this.nominalGeometry.Frame * fitGeom.Frame;
            this.extractedGeometryInWorld = fitGeom;

            this.extractionFitErrors = distsToAvg;
            this.extractionResults = new FitResults(distsToAvg);
            this.extractionPointsInWorld = new List<NPoint>();
            // extractionPointsInWorldForGDT is not set here, so it keeps its previous value.
            foreach (var nPoint in ptsInSphere)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * nPoint));
            }
            return true;
        }
    }
}
