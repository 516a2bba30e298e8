/*
 * Extracts a sphere from measured points held in the nominal sphere's local frame. Points are
 * trimmed to a cube around the centre and then to a shell about the nominal radius. The result is
 * fitted, refitted after one outlier pass and checked against the nominal radius. It is then moved
 * to world coordinates together with the points taken from the fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    public class SphereExtraction : GeometryExtraction
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SphereExtraction");

        public SphereExtraction(Sphere nominalGeometryInWorld) : base(nominalGeometryInWorld)
        {
        }

        public Sphere typedNominal { get { return nominalGeometry as Sphere; } }

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            // A cube of side twice the nominal radius plus tolerance around the centre; points beyond
            // one radius plus the extraction tolerance on any axis are dropped.
            double margin = typedNominal.Radius + Math.Abs(ExtractionTolerance);
            // Math.Abs means a negative tolerance still widens the box. Radius 5 with tolerance
            // 0.5 gives a cube from -5.5 to 5.5.
            NVector boundingMax = new NVector(margin, margin, margin);
            var boundingMin = new NVector(boundingMax);
            boundingMin.Reverse();
            return new BoundingBox(boundingMin, boundingMax);
        }

        public override bool ExtractGeometry()
        {
            FilterPointsInNominalToLocalBoundingBox();

            // The shell filter uses the nominal radius with ExtractionTolerance as its width. The
            // fit starts from a fresh sphere of nominal radius.
            var ptsToFit = FilterToSphere(pointsInNominalGeom, typedNominal.Radius, ExtractionTolerance);
            var sphereFit = new SphereFit();
            var nominalSphere = new Sphere() { Radius = typedNominal.Radius };
            PushDataIntoFit(ptsToFit, sphereFit, MaxPointCountInFit, null);
            sphereFit.SetParamsFromGeometry(nominalSphere);
            if (!sphereFit.RunFit())
                return false;
            int outliersRemoved = sphereFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outliersRemoved > 0)
            {
                logger.Debug($"Extraction sphere - rejected {outliersRemoved}");
                if (!sphereFit.RunFit())
                    return false;
            }
            // Coverage is only logged and plays no part in accepting the result.
            logger.Info($"Sphere extraction COVERAGE = {sphereFit.GetCoverageFactor()}");
            var resultsGeom = sphereFit.GetGeometryFromParams() as Sphere;

            if (!CheckCriticalSizes(resultsGeom))
                return false;

            resultsGeom.Frame = nominalGeometry.Frame * resultsGeom.Frame;

            this.extractedGeometryInWorld = resultsGeom;
            this.extractionFitErrors = sphereFit.GetErrors().ToList();
            this.extractionResults = sphereFit.GetFitResults();
            // Reported points come from the fit rather than from the filtered list, and both
            // output fields share the one list.
            var inputPoints = sphereFit.GetPoints();
            extractionPointsInWorld = new List<NPoint>();
            foreach (var inPt in inputPoints)
            {
                extractionPointsInWorld.Add(new NPoint(nominalGeometry.Frame * inPt));
            }
            extractionPointsInWorldForGDT = extractionPointsInWorld;

            return true;
        }
        
        private bool CheckCriticalSizes(Sphere result)
        {
            if (CriticalSizeFactor <= 0)
                return true;

            // Example: with nominal radius 5 and factor 0.1 the allowed delta is 0.5, so a fitted
            // radius of 5.6 fails. A factor of zero or less skips the check.
            double deltaRadial = Math.Abs(result.Radius - typedNominal.Radius);
            if (deltaRadial > (typedNominal.Radius * CriticalSizeFactor))
            {
                logger.Info($"Sphere extraction failed critical size check.  Radial delta = {deltaRadial}");
                return false;
            }

            return true;
        }
    }
}
