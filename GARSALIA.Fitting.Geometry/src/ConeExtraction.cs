/*
 * Extracts a measured cone from points held in the nominal cone's frame, with the vertex at the
 * origin and the axis along z. The bounding box trims edgeLinearOffset from both ends of the cone.
 * FilterToCone then keeps points near the nominal surface, and ConeFit runs seeded with the
 * nominal included angle. Outliers are rejected, the fit is rerun, and the result is moved to
 * world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    public class ConeExtraction : GeometryExtraction
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConeExtraction");

        /// <summary>
        /// Length trimmed from each end of the cone; it defaults to 10% of the cone's length.
        /// </summary>
        public double edgeLinearOffset = 0.1;

        public ConeExtraction(Cone nominalGeometryInWorld) : base(nominalGeometryInWorld)
        {
            SetParametersFromLength(nominalGeometryInWorld.Length);
        }

        public Cone typedNominal
        {
            get { return this.nominalGeometry as Cone; }
        }

        public void SetParametersFromLength(double length)
        {
            // Length 20 gives 2, so the data window runs from z = 2 to z = 18.
            this.edgeLinearOffset = length * .1;
        }

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            // Box radius is the cone radius at the far edge of the window plus tolerance, which
            // assumes the cone widens away from the vertex.
            double radius = this.typedNominal.GetRadiusAtDistanceFromVertex(typedNominal.Length - edgeLinearOffset) + this.ExtractionTolerance;
            return new BoundingBox(new NPoint(-radius, -radius, this.edgeLinearOffset),
                                   new NPoint(radius, radius, typedNominal.Length - this.edgeLinearOffset));
        }

        public override bool ExtractGeometry()
        {
            this.FilterPointsInNominalToLocalBoundingBox();

            List<NPoint> coneFiltered = FilterToCone(this.pointsInNominalGeom,
                typedNominal.IncludedAngle, this.ExtractionTolerance);

            ConeFit coneFit = new ConeFit();
            Cone newOne = new Cone();
            newOne.IncludedAngle = typedNominal.IncludedAngle;
            
            PushDataIntoFit(coneFiltered, coneFit, MaxPointCountInFit);
            coneFit.SetParamsFromGeometry(newOne);

            if (!coneFit.RunFit(null)) //null cancel source
                return false;
            int outlierRemoved = coneFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outlierRemoved > 0)
            {
                logger.Debug($"Extraction cone - rejected {outlierRemoved}");
                if (!coneFit.RunFit(null))
                    return false;
            }
            // The fit's z axis is the cone axis and its origin the vertex, matching the frame the
            // filter assumes.
            Cone cylResult = coneFit.GetGeometryFromParams() as Cone;
            cylResult.Frame = this.nominalGeometry.Frame * cylResult.Frame;
            this.extractedGeometryInWorld = cylResult;
            this.extractionFitErrors = coneFit.GetErrors().ToList();
            this.extractionResults = coneFit.GetFitResults();

            IEnumerable<NVector> pointsUsedInFit = coneFit.GetPoints();
            this.extractionPointsInWorld = new List<NPoint>();
            foreach (NVector p in pointsUsedInFit)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * p));
            }
            this.extractionPointsInWorldForGDT = extractionPointsInWorld; //Odd for cone but true
            return true;
        }

        /// <summary>
        /// Compares each point's distance from the z axis with z times tan(half angle), the angle
        /// in degrees. Example: 60° gives a slope of about 0.577, so at z = 10 the expected radius
        /// is 5.77. A point at radius 5.80 passes a tolerance of 0.05.
        /// </summary>
        public static List<NPoint> FilterToCone(List<NPoint> ptsInCone, double inclAngle, double radialTolerance)
        {
            double slope = Math.Tan((inclAngle / 2) * NumConst.DtoR);
            List<NPoint> resultSet = new List<NPoint>();
            foreach (NPoint curPt in ptsInCone)
            {
                //get the z
                double radiusAtConeZ = curPt.z * slope;
                double radiusAtPoint = DoubleExtensionMethods.SafeSqrt(curPt.x * curPt.x + curPt.y * curPt.y);
                double radialDif = Math.Abs(radiusAtPoint - radiusAtConeZ);
                if (radialDif <= radialTolerance)
                    resultSet.Add(curPt);
            }
            return resultSet;
        }

    }
}
