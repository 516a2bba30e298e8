/*
 * Extracts a measured circle from points held in the nominal circle's frame, where the circle lies
 * in the z = 0 plane around the origin, and stores the result in world coordinates.
 * ExtractGeometry first crops the points to the box from GetBoundingBoxInNominal, then picks a
 * strategy from desiredExtractionMethod. The strategies are a single provider thin-circle fit, a
 * plane fit on a ring beside the circle run concurrently with a cylinder fit on a depth band along
 * the bore and then combined, or a direct circle fit on a thin section. Each strategy ends with
 * the same radius check and nominal-to-world frame product, and fills the shared base-class result
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    /// 
    /// Geometry extraction class for circles and circular arcs.
    /// 
    public class CircleExtraction : GeometryExtraction
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CircleExtraction");

        /// <summary>
        /// Null when the nominal geometry is not a Circle, because of the as cast.
        /// </summary>
        public Circle typedNominal
        {
            get { return this.nominalGeometry as Circle; }
        }

        public enum CircleExtractionMethod
        {
            Auto = 0,  //tries to use CylinderAndPlane and then defaults to PlaneOnly. 
            CylinderAndPlane = 1, //Being changed to cylinder and user specified plane
            PlaneOnly = 2, //Cannot be measured accurately if center is extremely eccentric. 
            SectionCut = 3 //This is the old original circle extraction method.  Leaving for testing purposes.  Will likely be deprecated.                
        }

        /// 
        /// In cases where we have a user specified plane, choose this plane to extract from.
        /// 
        public Plane projectionPlaneInWorld;

        /// 
        /// Important for non-technical users to quickly specify what sort of circle extraction they want to perform.  
        /// 
        public CircleExtractionMethod desiredExtractionMethod = CircleExtractionMethod.CylinderAndPlane;

        /// 
        /// The radial offset from the true circle center that we are using to define the 'zero' of the radial band we will extract from.
        /// 
        public double radialOffset = 0.1;

        /// 
        /// The radial band width for the band that defines the points used for extraction.
        /// Balance is needed between robustness, circumferential straightness assuptions,and extraction errors.
        /// 
        public double radialBandWidth = 0.1;

        /// 
        /// The extraction offset in the depth direction of the cylinder.  This dictates where the data gate starts. 
        /// Normally you want to exlude the first few points due to tip penetration issues. 
        /// 
        public double depthOffset = 0.1;

        /// 
        /// The extraction bad width in the depth direction of the cylinder (aka thickness).  
        /// For GD&T extraction it is helpful to have few points as possible due to cylinderical runout constraints over a limited length.
        /// 
        public double depthBandWidth = 0.4;

        /// <summary>
        /// Band sizes are derived from the nominal radius here and replace the field initialisers;
        /// set the fields afterwards to override them.
        /// </summary>
        public CircleExtraction(Circle nominalCircle) : base(nominalCircle)
        {
            SetParametersFromRadius(nominalCircle.Radius);
        }

        /// <summary>
        /// planarTol and radialTol both read ExtractionTolerance, so the planar and radial gates
        /// cannot be set apart.
        /// </summary>
        public double planarTol
        {
            get { return this.ExtractionTolerance; }
        }

        public double radialTol
        {
            get { return this.ExtractionTolerance; }
        }

        /// <summary>
        /// Every band scales linearly with radius: radius 10 gives radialOffset 1, radialBandWidth
        /// about 1, depthOffset 1 and depthBandWidth about 3.
        /// </summary>
        public void SetParametersFromRadius(double radius)
        {
            radialOffset = radius * 0.1;
            radialBandWidth = radius * 0.09999999999999987;
            depthOffset = radius * 0.1;
            depthBandWidth = radius * 0.30000000000000004;
        }

        /// <summary>
        /// Box is centred on the circle centre in the nominal frame. With radius 10, tolerance 0.05
        /// and no projection plane it spans ±12 in x and y and about ±4 in z.
        /// </summary>
        protected override BoundingBox GetBoundingBoxInNominal()
        {
            double radius = this.typedNominal.Radius;
            // Without a user plane, the box has to reach the outer ring that the plane fit draws
            // from.
            if (projectionPlaneInWorld == null)
                radius = radius + this.radialOffset + this.radialBandWidth;
            else
                radius = radius + this.radialTol;
            // The cylinder fit may take its points from either side of the circle plane, so the
            // half height covers the full depth window both ways.
            double halfHeight = depthOffset + depthBandWidth;
            // A section cut only needs a thin slab: radius 10 with tolerance 0.05 gives ±10.05
            // across and ±0.05 in z.
            if (desiredExtractionMethod == CircleExtractionMethod.SectionCut)
            {
                radius = typedNominal.Radius + radialTol;
                halfHeight = planarTol;
            }

            return new BoundingBox(new NPoint(-radius, -radius, -halfHeight),
                                   new NPoint(radius, radius, halfHeight));
        }

        public override bool ExtractGeometry()
        {
            // Runs ahead of every branch; an enum value matching no branch falls through to false.
            FilterPointsInNominalToLocalBoundingBox();
            if (this.desiredExtractionMethod == CircleExtractionMethod.CylinderAndPlane)
            {
                double? cylCoverage;
                return ExtractGeometryCylinderAndPlane(out cylCoverage);
            }
            else if (this.desiredExtractionMethod == CircleExtractionMethod.PlaneOnly)
            {
                return this.ExtractGeometryPlaneOnly();
            }
            else if (desiredExtractionMethod == CircleExtractionMethod.SectionCut)
            {
                return ExtractGeometrySectionCut();
            }
            else if (desiredExtractionMethod == CircleExtractionMethod.Auto)
            {
                // Auto keeps the cylinder-and-plane result only if it succeeds with coverage above
                // 0.2. A null or lower coverage falls through to the plane-only method.
                if (ExtractGeometryCylinderAndPlane(out var coverage))
                {
                    if (coverage != null && coverage > 0.2)
                    { return true; }
                }

                //otherwise try the plane only method. 
                ClearResults();
                // The first attempt may already have set the extracted circle and point lists,
                // which is why ClearResults runs before this fallback.
                return ExtractGeometryPlaneOnly();
            }

            return false;
        }

        /// <summary>
        /// Disabled when CriticalSizeFactor is zero or negative. Otherwise it fails when the radius
        /// differs from nominal by more than nominal times the factor. Example: nominal 10 and
        /// factor 0.1 allow 1, so a fitted radius of 11.2 fails.
        /// </summary>
        private bool CheckCriticalSizes(Circle result)
        {
            if (this.CriticalSizeFactor <= 0)
                return true;
            double delta = Math.Abs(result.Radius - this.typedNominal.Radius);
            if (delta > this.typedNominal.Radius * CriticalSizeFactor)
            {
                logger.Info($"Circle extraction failed critical size check.  Radial delta = {delta}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the shared static provider instance on every access.
        /// </summary>
        private IFeatureExtractionProvider provider
        {
            get
            {
                return FeatureExtractionProviderInstance.featureExtractionProvider;
            }
        }

        /// <summary>
        /// Hands the whole fit to the provider: a start circle of nominal radius in the default
        /// frame, plus the radial offset and band that select the ring of points.
        /// </summary>
        private bool ExtractGeometryPlaneOnly()
        {
            var tokenSource = new CancellationTokenSource();
            Circle circleGuess = new Circle();
            circleGuess.Radius = typedNominal.Radius;


            GeometryExtractionResult result;
            try
            {
                result = this.provider.ExtractThinCircle(tokenSource,
                circleGuess, pointsInNominalGeom, this.radialOffset, this.radialBandWidth);
            }
            catch (Exception ex)
            {
                // Provider exceptions are logged and turned into a false return rather than
                // propagated.
                logger.Error($"Extract Geometry Plane only - exception caught: {ex}");
                return false;
            }
            if (!result.Successful)
                return false;




            Circle circResult = result.GeometryResult as Circle;
            if (circResult == null)
                return false;
            if (!CheckCriticalSizes(circResult))
                return false;
            // The provider's circle is in the nominal frame; premultiplying by the nominal frame
            // moves it to world.
            circResult.Frame = this.nominalGeometry.Frame * circResult.Frame;
            this.extractedGeometryInWorld = circResult;
            this.extractionResults = new FitResults();
            this.extractionResults.Max = result.MaxError;
            // Rms takes the provider's StdDev value.
            this.extractionResults.Rms = result.StdDev;

            this.extractionPointsInWorld = new List<NPoint>();
            // Every box-cropped point is recorded, not only those the provider selected.
            foreach (NPoint p in pointsInNominalGeom)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * p));
            }
            return true;
        }

        /// <summary>
        /// Fits a plane and a cylinder on separate tasks and combines them into the circle.
        /// cylinderCoverage stays null unless both fits return geometry.
        /// </summary>
        private bool ExtractGeometryCylinderAndPlane(out double? cylinderCoverage)
        {
            cylinderCoverage = null;
            // Both tasks append to these lists concurrently, hence the thread-safe type.
            GarsaliaThreadSafeList<double> fitErrorsBundle = new GarsaliaThreadSafeList<double>();
            GarsaliaThreadSafeList<NVector> fitPointsPlane = new GarsaliaThreadSafeList<NVector>();
            GarsaliaThreadSafeList<NVector> fitPointsCylinder = new GarsaliaThreadSafeList<NVector>();

            Plane planeToFit = null;
            if (this.projectionPlaneInWorld != null)
            {
                // A user plane is brought into nominal coordinates, replaces the plane fit, and
                // contributes no errors or points.
                planeToFit = new Plane(!this.nominalGeometry.Frame * this.projectionPlaneInWorld.Frame);
            }

            Task<Plane> planeTask = null;
            if (planeToFit == null)
            {
                planeTask = Task.Run(() =>
                {


                    // Outer ring: radius 10, offset 1 and band 1 keep points within planarTol of z
                    // = 0 whose radius lies between 11 and 12.
                    List<NPoint> onTop = FilterToCirclePlane(this.pointsInNominalGeom,
                    planarTol, typedNominal.Radius + radialOffset, typedNominal.Radius + radialOffset + radialBandWidth);

                    // Inner ring: the same numbers give radii 8 to 9. The lower bound is clamped
                    // at 0, and the ring is skipped when offset reaches the radius.
                    double tallestRadius = typedNominal.Radius - radialOffset;
                    double minRad2 = tallestRadius - this.radialBandWidth;
                    List<NPoint> onTopDown = new List<NPoint>();
                    if (minRad2 < 0)
                        minRad2 = 0;
                    if (tallestRadius > 0)
                        onTopDown = FilterToCirclePlane(this.pointsInNominalGeom, planarTol, minRad2, tallestRadius);
                    //if we didn't get enough points above, use the points below instead.
                    List<NPoint> orgPoints = onTop.Count > onTopDown.Count ? onTop : onTopDown;
                    
                    // The ring with more points feeds the fit, and a tie goes to the inner ring.
                    PlaneFit planeFitTop = new PlaneFit();
                    Plane plTemp = new Plane();
                    PushDataIntoFit(orgPoints, planeFitTop, MaxPointCountInFit);
                    planeFitTop.SetParamsFromGeometry(plTemp);
                    // The desired direction comes from a default Plane's z axis, so the fitted
                    // normal is oriented along the nominal axis.
                    planeFitTop.SetDesiredPlaneDirection(plTemp.Frame.GetZAxis());
                    if (!planeFitTop.RunFit(null))
                        return null;
                    // Outliers beyond OutlierSigmaTolerance are dropped and the fit is rerun. Any
                    // failed run makes the task return null.
                    int outlierRemoved = planeFitTop.RemoveOutliers(OutlierSigmaTolerance);
                    if (outlierRemoved > 0)
                    {
                        logger.Debug($"Extraction Plane - rejected {outlierRemoved}");
                        if (!planeFitTop.RunFit(null))
                            return null;
                    }
                    fitErrorsBundle.AddRange(planeFitTop.GetErrors());
                    fitPointsPlane.AddRange(planeFitTop.GetPoints());
                    return (planeFitTop.GetGeometryFromParams() as Plane);
                });

            }



            // Captured by the cylinder task and written there, then read after that task
            // completes.
            double? coverage = 0;
            Task<Cylinder> cylTask = Task.Run<Cylinder>(() =>
            {
                double dMin = depthOffset;
                double dMax = depthOffset + depthBandWidth;

                // FilterToCircleCylinder negates and swaps the depth window. With depthOffset 1
                // and band 3, orgPoints come from z in [-4, -1] and others from z in [1, 4].
                List<NPoint> orgPoints = FilterToCircleCylinder(this.pointsInNominalGeom, typedNominal.Radius,
                    radialTol, dMin, dMax);
                List<NPoint> others = FilterToCircleCylinder(this.pointsInNominalGeom, typedNominal.Radius,
                    radialTol, -dMax, -dMin);
                //if we didn't get enough points above, use the points below instead.
                List<NPoint> usePoints = others.Count > orgPoints.Count ? others : orgPoints;
                
                // The side with more points wins, and a tie keeps orgPoints.
                CylinderFit cylFit = new CylinderFit();
                // Measured-outside is fixed to false rather than inferred from the data.
                cylFit.SetMeasuredOutsideAutomatically = false;
                cylFit.MeasuredOutside = false;
                Cylinder newOne = new Cylinder();
                newOne.Radius = typedNominal.Radius;
                PushDataIntoFit(usePoints, cylFit, MaxPointCountInFit);
                cylFit.SetParamsFromGeometry(newOne);

                if (!cylFit.RunFit(null)) //null cancel source
                    return null;
                int outlierRemoved = cylFit.RemoveOutliers(OutlierSigmaTolerance);
                if (outlierRemoved > 0)
                {
                    logger.Debug($"Extraction Cylinder - rejected {outlierRemoved}");
                    if (!cylFit.RunFit(null))
                        return null;
                }
                fitErrorsBundle.AddRange(cylFit.GetErrors());
                fitPointsCylinder.AddRange(cylFit.GetPoints());
                coverage = cylFit.GetCoverageFactor();
                logger.Info($"Cylinder extraction COVERAGE = {coverage}");
                return (cylFit.GetGeometryFromParams() as Cylinder);
            });

            // Blocks until both tasks finish; the plane task is only awaited when no user plane
            // was supplied.
            Plane top = planeToFit ?? planeTask?.Result;
            Cylinder circleCyl = cylTask.Result;

            if (top == null || circleCyl == null)
                return false;

            // Reading coverage after cylTask.Result sees the value the task wrote.
            cylinderCoverage = coverage;

            Circle circOut;
            string status;
            // Combines the plane and the cylinder into the circle; on failure the status text is
            // discarded.
            if (!CircleFactory.MakeCircle(top, circleCyl, out circOut, out status))
                return false;
            if (!CheckCriticalSizes(circOut))
                return false;
            circOut.Frame = this.nominalGeometry.Frame * circOut.Frame;
            this.extractedGeometryInWorld = circOut;
            // Holds plane and cylinder errors together. Both tasks have finished, so nothing else
            // writes to the list.
            this.extractionFitErrors = fitErrorsBundle.GetInternalUnSafeList();
            this.extractionResults = new FitResults(this.extractionFitErrors);

            this.extractionPointsInWorld = new List<NPoint>();
            this.extractionPointsInWorldForGDT = new List<NPoint>();
            // Plane-fit points go first, then cylinder points, all converted to world.
            foreach (NVector p in fitPointsPlane)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * p));
            }
            // The plane is copied and moved to world so world-space cylinder points can be
            // projected onto it.
            Plane projectionPlane = top.MakeCopy();
            projectionPlane.Frame = this.nominalGeometry.Frame * projectionPlane.Frame;
            foreach (NVector p in fitPointsCylinder)
            {
                NVector pInWorld = this.nominalGeometry.Frame * p;
                this.extractionPointsInWorld.Add(pInWorld.ToNPoint());
                // The GD&T list holds only cylinder points, flattened onto the circle plane.
                this.extractionPointsInWorldForGDT.Add(projectionPlane.ProjectPointToPlane(pInWorld).ToNPoint());
            }
            return true;
        }

        /// <summary>
        /// Fits a circle directly to points within planarTol of z = 0 and within radialTol of the
        /// nominal radius.
        /// </summary>
        private bool ExtractGeometrySectionCut()
        {
            //First bring the points close to the circle plane.
            List<NPoint> onPlanePoints = FilterToCirclePlane(this.pointsInNominalGeom,
                planarTol, typedNominal.Radius - radialTol,
                typedNominal.Radius + radialTol);
            CircleFit circFit = new CircleFit();
            Circle newOne = new Circle();
            newOne.Radius = typedNominal.Radius;
            Plane dummyP = new Plane();
            // A default plane is passed along with the points.
            PushDataIntoFit(onPlanePoints, circFit, MaxPointCountInFit, dummyP);
            circFit.SetParamsFromGeometry(newOne);
            // Orients the fitted normal along the start circle's z axis.
            circFit.SetDesiredPlaneDirection(newOne.Frame.GetZAxis());
            if (!circFit.RunFit(null)) //null cancel source
                return false;
            int outlierRemoved = circFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outlierRemoved > 0)
            {
                logger.Debug($"Extraction Circle - rejected {outlierRemoved}");
                if (!circFit.RunFit(null))
                    return false;
            }
            Circle circleResult = circFit.GetGeometryFromParams() as Circle;
            if (circleResult == null)
                return false;
            if (!CheckCriticalSizes(circleResult))
                return false;

            circleResult.Frame = this.nominalGeometry.Frame * circleResult.Frame;
            this.extractedGeometryInWorld = circleResult;
            // Unlike the plane-only path, this path stores per-point errors and the fit's own
            // statistics.
            this.extractionFitErrors = circFit.GetErrors().ToList();
            this.extractionResults = circFit.GetFitResults();

            this.extractionPointsInWorld = new List<NPoint>();
            // Recorded points come from the filtered list, not from the fit's points after outlier
            // removal.
            foreach (NPoint p in onPlanePoints)
            {
                this.extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * p));
            }
            // Both lists refer to the same instance.
            this.extractionPointsInWorldForGDT = extractionPointsInWorld;

            return true;
        }

        /// <summary>
        /// Two-stage gate: planar distance from z = 0 within planarTol, then radius within
        /// [radialMin, radialMax]. Order does not change the result, only the work done.
        /// </summary>
        public static List<NPoint> FilterToCirclePlane(List<NPoint> ptsInCirle, double planarTol,
                double radialMin, double radialMax)
        {
            var plnFiltered = GeometryExtraction.FilterToPlaneByTolerance(ptsInCirle, 0, planarTol);
            return GeometryExtraction.FilterToCylinder(plnFiltered, radialMin, radialMax);
        }

        /// <summary>
        /// The depth window is negated before filtering, so (1, 4) keeps points with z between -4
        /// and -1.
        /// </summary>
        public static List<NPoint> FilterToCircleCylinder(List<NPoint> ptsInCircle, double radius,
            double radialTol, double minDepth, double maxDepth)
        {
            var depthFiltered = GeometryExtraction.FilterToPlane(ptsInCircle, -maxDepth, -minDepth);
            var circFiltered = GeometryExtraction.FilterToCylinderByTolerance(depthFiltered, radius, radialTol);

            return circFiltered;
        }
    }
}
