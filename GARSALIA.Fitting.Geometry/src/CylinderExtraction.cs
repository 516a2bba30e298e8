/*
 * Extracts a measured cylinder from points held in the nominal cylinder's frame, with the axis
 * along z from 0 to Length. Points outside a window trimmed by edgeLinearOffset at each end are
 * dropped, along with those off the nominal radius by more than ExtractionTolerance. The rest are
 * fitted with CylinderFit, outliers are rejected and the fit rerun. The result is gated on
 * coverage and radius, moved to world and stretched by the edge offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    public class CylinderExtraction : GeometryExtraction
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CylinderExtraction");

        /// <summary>
        /// Zero, the default, disables the coverage gate. A null coverage from the fit also
        /// bypasses it.
        /// </summary>
        public double minimumCoverageRequired;

        public double edgeLinearOffset = 0.1;
        
        public CylinderExtraction(Cylinder nominalCylinder) : base(nominalCylinder)
        {
            SetParametersFromNominal(nominalCylinder);
        }

        public Cylinder typedNominal
        {
            get { return this.nominalGeometry as Cylinder; }
        }

        public void SetParametersFromNominal(Cylinder nominalCylinder)
        {
            // Trims 5% of the length at each end: length 40 gives a data window from z = 2 to z =
            // 38.
            edgeLinearOffset = nominalCylinder.Length * 0.05;
        }

        protected override BoundingBox GetBoundingBoxInNominal()
        {
            double radius = typedNominal.Radius + this.ExtractionTolerance;
            return new BoundingBox(new NPoint(-radius, -radius, edgeLinearOffset),
                                   new NPoint(radius, radius, typedNominal.Length - edgeLinearOffset));
        }

        public override bool ExtractGeometry()
        {
            this.FilterPointsInNominalToLocalBoundingBox();

            List<NPoint> cylFiltered = FilterToCylinder(this.pointsInNominalGeom, typedNominal.Radius,
                this.ExtractionTolerance, typedNominal.Length, this.edgeLinearOffset);

            CylinderFit cylFit = new CylinderFit();
            cylFit.SetMeasuredOutsideAutomatically = false;
            cylFit.MeasuredOutside = false;
            Cylinder newOne = new Cylinder();
            newOne.Radius = typedNominal.Radius;
            newOne.Length = typedNominal.Length;
            PushDataIntoFit(cylFiltered, cylFit, MaxPointCountInFit);
            cylFit.SetParamsFromGeometry(newOne);

            if (!cylFit.RunFit(null)) //null cancel source
                return false;
            int outlierRemoved = cylFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outlierRemoved > 0)
            {
                logger.Debug($"Extraction Cylinder - rejected {outlierRemoved}");
                if (!cylFit.RunFit(null))
                    return false;
            }
            Cylinder cylResult = cylFit.GetGeometryFromParams() as Cylinder;
            if (cylResult == null)
                return false;

            // The coverage gate runs before the radius check, so low coverage is reported even
            // when the radius would also fail.
            double? coverage = cylFit.GetCoverageFactor();
            if (coverage != null)
            {
                logger.Info($"Cylinder extraction COVERAGE = {coverage}");
                if (minimumCoverageRequired > 0)
                {
                    if (coverage < minimumCoverageRequired)
                    {
                        logger.Error($"Cylinder extraction BLOCKED - low coverage: {coverage}");
                        return false;
                    }
                }
            }

            if (!CheckCriticalSizes(cylResult))
                return false;

            cylResult.Frame = this.nominalGeometry.Frame * cylResult.Frame;

            //crop the at the curve.
            double len = this.edgeLinearOffset;
            // Applied in world frame with the same edgeLinearOffset that trimmed the data window
            // at each end.
            cylResult.StretchLength(-len, len);

            this.extractedGeometryInWorld = cylResult;
            this.extractionFitErrors = cylFit.GetErrors().ToList();
            this.extractionResults = cylFit.GetFitResults();

            IEnumerable<NVector> pointsUsedInFit = cylFit.GetPoints();
            this.extractionPointsInWorld = new List<NPoint>();
            foreach (NVector p in pointsUsedInFit)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * p));
            }
            this.extractionPointsInWorldForGDT = extractionPointsInWorld; //Same so far for cylinders. 
            return true;
        }

        /// <summary>
        /// Same rule as circle extraction. Nominal radius 5 with factor 0.2 allows a deviation of
        /// 1, so a fitted radius of 6.3 fails.
        /// </summary>
        private bool CheckCriticalSizes(Cylinder result)
        {
            if (this.CriticalSizeFactor <= 0)
                return true;
            double delta = Math.Abs(result.Radius - this.typedNominal.Radius);
            if (delta > this.typedNominal.Radius * CriticalSizeFactor)
            {
                logger.Info($"Cylinder extraction failed critical size check.  Radial delta = {delta}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The axial window is [lengthEdgeOffset, length − lengthEdgeOffset], then a radial band of
        /// radius ± radialTol.
        /// </summary>
        public static List<NPoint> FilterToCylinder(List<NPoint> ptsInCylinder, double radius, double radialTol, double length, double lengthEdgeOffset)
        {
            double m0 = lengthEdgeOffset;
            double m1 = length - lengthEdgeOffset;
            var depthFiltered = GeometryExtraction.FilterToPlane(ptsInCylinder, m0, m1);
            var cylFiltered = FilterToCylinderByTolerance(depthFiltered, radius, radialTol);

            return cylFiltered;
        }




    }
}
