/*
 * Extracts a slot from measured points held in the nominal slot's local frame, then moves the
 * result into world coordinates. ExtractGeometry first trims the points to the box from
 * GetBoundingBoxInNominal, then dispatches on desiredExtractionMethod. The thick path fits a plane
 * and the slot wall in parallel and combines them, the thin path hands the points to the shared
 * provider, and the section-cut path fits the wall within a thin depth band. The offset and band
 * fields, set from the nominal width at construction, size both the bounding box and the point
 * filters, so changing them afterwards changes which points every path sees. Each path checks the
 * fitted length and width against the nominal before storing results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
    public class SlotExtraction : GeometryExtraction
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SlotExtraction");

        /// <summary>
        /// Auto tries the thick path first and falls back to the thin path.
        /// </summary>
        public enum SlotExtractionMethod
        {
            Auto=0, Thick=1, Thin=2, SectionCut=3
        }

        /// <summary>
        /// Besides choosing the path, SectionCut also replaces all three half-sizes of the bounding
        /// box.
        /// </summary>
        public SlotExtraction.SlotExtractionMethod desiredExtractionMethod = SlotExtractionMethod.Thick;

        #region Extraction Parameters
        /// <summary>
        /// When set, the plane fit is skipped and this plane supplies the slot normal, and the
        /// bounding box gets only a radialTol XY margin.
        /// </summary>
        public Plane projectionPlaneInWorld;
        /// <summary>
        /// These defaults hold only until the constructor overwrites them through
        /// SetParametersFromLength.
        /// </summary>
        public double radialOffset = 0.1;
        public double radialBandWidth = 0.4;
        public double depthOffset = 0.1;
        public double depthBandWidth = 0.4;
        #endregion

        public SlotExtraction(Slot nominalGeometryInWorld) : base(nominalGeometryInWorld)
        {
            SetParametersFromLength(nominalGeometryInWorld.Width, nominalGeometryInWorld.Width);
        }

        public Slot typedNominal { get { return nominalGeometry as Slot; } }

        /// <summary>
        /// Both tolerances read the same ExtractionTolerance, so the planar and radial filters
        /// always move together.
        /// </summary>
        public double planarTol { get { return ExtractionTolerance; } }
        public double radialTol { get { return ExtractionTolerance; } }

        /// <summary>
        /// Radial values scale with lengthForPlane and depth values with lengthForDepth. The
        /// constructor passes the nominal width for both. For width 10 this gives radialOffset 1,
        /// radialBandWidth 5, depthOffset 1 and depthBandWidth about 3.
        /// </summary>
        public void SetParametersFromLength(double lengthForPlane, double lengthForDepth)
        {
            radialOffset = lengthForPlane * 0.1;
            radialBandWidth = lengthForPlane * 0.5;
            depthOffset = lengthForDepth * 0.1;
            depthBandWidth = lengthForDepth * 0.30000000000000004;
        }

        /// <summary>
        /// Example with length 30, width 10, width-derived parameters and no projection plane: the
        /// XY margin is 1 + 5 = 6, so the X half-size is 21, the Y half-size is 11 and the Z
        /// half-size is about 4.
        /// </summary>
        protected override BoundingBox GetBoundingBoxInNominal()
        {
            //NOTE: this XY plane is the plane through which the slot passes.  It is NOT the nominal projection plane.

            // XY Plane of Slot
            double xHalfSize = typedNominal.Length / 2, yHalfSize = typedNominal.Width / 2;
            // Without a given plane, the plane fit needs points in the radial band starting
            // radialOffset from the outline, so the box must reach radialOffset plus
            // radialBandWidth beyond it.
            if (projectionPlaneInWorld == null)
            {
                double xyMargin = radialOffset + radialBandWidth;
                xHalfSize += xyMargin;
                yHalfSize += xyMargin;
            }
            else
            {
                // Edge points up to radialTol outside the nominal outline are still needed by the
                // edge fit.
                xHalfSize += radialTol;
                yHalfSize += radialTol;
            }
            // Depth reaches the far edge of the depth band used for the wall fit, on both sides of
            // the slot plane.
            double zHalfSize = depthOffset + depthBandWidth;
            // If we are doing a section cut, we have to assume the points provided are only from the cut region.
            if (desiredExtractionMethod == SlotExtractionMethod.SectionCut)
            {
                // SectionCut discards the margins above: the box hugs the nominal outline by
                // radialTol and is only planarTol thick on each side.
                xHalfSize = typedNominal.Length / 2 + radialTol;
                yHalfSize = typedNominal.Width / 2 + radialTol;
                zHalfSize = planarTol;
            }

            // The box is centred on the nominal origin in all three axes.
            var boundingMin = new NPoint(-xHalfSize, -yHalfSize, -zHalfSize);
            var boundingMax = new NPoint(xHalfSize, yHalfSize, zHalfSize);
            
            return new BoundingBox(boundingMin, boundingMax);
        }
        
        public override bool ExtractGeometry()
        {
            // Trimming happens once, here, so every path works from the same pointsInNominalGeom,
            // including both attempts under Auto.
            FilterPointsInNominalToLocalBoundingBox();

            if (desiredExtractionMethod == SlotExtractionMethod.Thick)
            {
                return ExtractGeometryThick();
            }
            else if (desiredExtractionMethod == SlotExtractionMethod.Thin)
            {
                return ExtractGeometryThin();
            }
            else if (desiredExtractionMethod == SlotExtractionMethod.SectionCut)
            {
                return ExtractGeometrySectionCut();
            }
            else if (desiredExtractionMethod == SlotExtractionMethod.Auto)
            {
                // Under Auto, results are cleared before the thin attempt whenever the thick
                // attempt fails.
                if (ExtractGeometryThick())
                    return true;
                ClearResults();
                return ExtractGeometryThin();
            }

            // Reached only for a value outside the four named methods.
            return false;
        }

        private bool CheckCriticalSizes(Slot result)
        {
            // A factor of zero or less turns the check off.
            if (CriticalSizeFactor <= 0)
                return true;

            // Example: with nominal length 30 and factor 0.1 the allowed delta is 3, so a fitted
            // length of 33.5 fails. Width is checked the same way against its own nominal.
            double deltaLength = Math.Abs(result.Length - typedNominal.Length);
            if (deltaLength > (typedNominal.Length * CriticalSizeFactor))
            {
                logger.Info($"Slot extraction failed critical size check.  Length delta = {deltaLength}");
                return false;
            }
            double deltaWidth = Math.Abs(result.Width - typedNominal.Width);
            if (deltaWidth > (typedNominal.Width * CriticalSizeFactor))
            {
                logger.Info($"Slot extraction failed critical size check.  Width delta = {deltaWidth}");
                return false;
            }

            return true;
        }

        IFeatureExtractionProvider provider => FeatureExtractionProviderInstance.featureExtractionProvider;

        private bool ExtractGeometryThin()
        {
            var cts = new CancellationTokenSource();
            // Fitting uses a copy whose frame is reset to identity, because the points are already
            // in nominal coordinates. The nominal's frame is left untouched for the final move to
            // world.
            var localizedSlot = typedNominal.MakeCopy();
            localizedSlot.InwardPositiveNormals = false;
            localizedSlot.Frame.SetIdentity();
            // Keeps points around plane offset 0 with a tolerance of 2 * planarTol, twice the
            // planar tolerance the thick plane filter uses.
            var localizedPoints = FilterToPlaneByTolerance(this.pointsInNominalGeom, 0, 2 * planarTol);

            GeometryExtractionResult extractionResult;
            try
            { 
                // Any exception from the provider is logged and turned into a failed extraction
                // instead of propagating.
                extractionResult = provider.ExtractThinSlot(cts, localizedSlot, localizedPoints, radialOffset, radialBandWidth);
            }
            catch (Exception e)
            {
                logger.Error($"ExtractGeometryThin - exception caught: {e}");
                return false;
            }

            if (!extractionResult.Successful)
                return false;

            // A result of any other geometry type counts as a failure.
            var resultAsSlot = extractionResult.GeometryResult as Slot;
            if (resultAsSlot == null)
                return false;

            if (!CheckCriticalSizes(resultAsSlot))
                return false;

            // The size check has already run in nominal coordinates. A change of frame does not
            // alter length or width, and composing with the nominal frame moves the result to
            // world.
            resultAsSlot.Frame = nominalGeometry.Frame * resultAsSlot.Frame;

            this.extractedGeometryInWorld = resultAsSlot;
            this.extractionResults = new FitResults();
            this.extractionResults.Max = extractionResult.MaxError;
            this.extractionResults.Rms = extractionResult.StdDev;
            // Every plane-filtered point is reported, not only the ones the provider used.
            extractionPointsInWorld = new List<NPoint>();
            foreach (var pt in localizedPoints)
            {
                extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * pt));
            }

            return true;
        }

        private NUnitVector PerformSlotPlaneFit(Slot localSlot, List<NPoint> ptsToFit, double planeTol)
        {
            var ptsInSlot = FilterToSlotPlane(localSlot, this.pointsInNominalGeom, this.planarTol, this.radialOffset, this.radialOffset + this.radialBandWidth);
            var planeFit = new PlaneFit();
            var nominalPlane = new Plane();
            PushDataIntoFit(ptsInSlot, planeFit, MaxPointCountInFit, null);
            planeFit.SetParamsFromGeometry(nominalPlane);
            planeFit.SetDesiredPlaneDirection(nominalPlane.Frame.GetZAxis());
            if (!planeFit.RunFit())
                return null;
            int outliersRemoved = planeFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outliersRemoved > 0)
            {
                if (!planeFit.RunFit())
                    return null;
            }
            var resultsGeom = planeFit.GetGeometryFromParams() as Plane;
            if (resultsGeom == null)
                return null;
            logger.Info($"Slot Plane Fit for normal.  Normal {resultsGeom.GetDirection()}, RMS {planeFit.ErrorRMS}, ptCount {planeFit.points.Count}");
            return resultsGeom.GetDirection();
        }

        private bool ExtractGeometryThick()
        {
            var localizedSlot = typedNominal.MakeCopy();
            localizedSlot.InwardPositiveNormals = false;
            localizedSlot.Frame.SetIdentity();

            // Both fit tasks append to these shared lists at the same time, hence the thread-safe
            // type. The order of plane and slot entries in fitErrorsBundle depends on task timing.
            GarsaliaThreadSafeList<double> fitErrorsBundle = new GarsaliaThreadSafeList<double>();
            GarsaliaThreadSafeList<NVector> fitPointsPlane = new GarsaliaThreadSafeList<NVector>();
            GarsaliaThreadSafeList<NVector> fitPointsSlot = new GarsaliaThreadSafeList<NVector>();

            Plane givenPlaneInNominal = null;
            // A given projection plane replaces the plane fit entirely. No plane task is started,
            // and no plane points or errors are collected.
            if (projectionPlaneInWorld != null)
            {
                givenPlaneInNominal = new Plane(!nominalGeometry.Frame * projectionPlaneInWorld.Frame);
            }

            Task<Plane> taskPlane = null;
            if (givenPlaneInNominal == null)
            {
                taskPlane = Task.Run<Plane>(() =>
                {
                    // The plane fit takes points near the slot plane whose signed radial distance
                    // from the outline lies between radialOffset and radialOffset +
                    // radialBandWidth. It starts from a default plane whose Z axis sets the
                    // expected normal direction.
                    var ptsInSlot = FilterToSlotPlane(localizedSlot, this.pointsInNominalGeom, this.planarTol, this.radialOffset, this.radialOffset + this.radialBandWidth);
                    var planeFit = new PlaneFit();
                    var nominalPlane = new Plane();
                    PushDataIntoFit(ptsInSlot, planeFit, MaxPointCountInFit, null);
                    planeFit.SetParamsFromGeometry(nominalPlane);
                    planeFit.SetDesiredPlaneDirection(nominalPlane.Frame.GetZAxis());
                    if (!planeFit.RunFit())
                        return null;
                    // There is a single outlier pass followed by a refit, and a failed refit fails
                    // the whole extraction.
                    int outliersRemoved = planeFit.RemoveOutliers(OutlierSigmaTolerance);
                    if (outliersRemoved > 0)
                    {
                        logger.Debug($"Extraction Plane - rejected {outliersRemoved}");
                        if (!planeFit.RunFit())
                            return null;
                    }
                    fitErrorsBundle.AddRange(planeFit.GetErrors());
                    fitPointsPlane.AddRange(planeFit.GetPoints());
                    return planeFit.GetGeometryFromParams() as Plane;
                });
            }

            var taskSlotNorms = Task.Run<Slot>(() =>
            {
                // With depthOffset 1 and depthBandWidth 3, the positive band covers depths 1 to 4
                // and the negative band covers -4 to -1. Each band also keeps only points within
                // radialTol of the outline.
                var ptMarginMin = depthOffset;
                var ptMarginMax = depthOffset + depthBandWidth;
                var posNormalSlotEdgePts = FilterToSlotEdge(localizedSlot, this.pointsInNominalGeom, this.radialTol, ptMarginMin, ptMarginMax);
                var negNormalSlotEdgePts = FilterToSlotEdge(localizedSlot, this.pointsInNominalGeom, this.radialTol, -ptMarginMax, -ptMarginMin);
                // The wall is fitted from whichever depth band holds more points; on a tie the
                // positive band is used.
                var slotEdgePtsToFitEdge = negNormalSlotEdgePts.Count > posNormalSlotEdgePts.Count ? negNormalSlotEdgePts : posNormalSlotEdgePts;
                // Fitting is told the measurement is not from outside, rather than inferring this
                // from the data.
                var slotFit = new SlotFit() { SetMeasuredOutsideAutomatically = false, MeasuredOutside = false };
                var nominalSlot = localizedSlot;
                slotFit.SetParamsFromGeometry(nominalSlot);
                PushDataIntoFit(slotEdgePtsToFitEdge, slotFit, MaxPointCountInFit, null);
                if (!slotFit.RunFit())
                    return null;
                int outliersRemoved = slotFit.RemoveOutliers(OutlierSigmaTolerance);
                if (outliersRemoved > 0)
                {
                    logger.Debug($"Extraction Slot - rejected {outliersRemoved}");
                    if (!slotFit.RunFit())
                        return null;
                }
                fitErrorsBundle.AddRange(slotFit.GetErrors());
                fitPointsSlot.AddRange(slotFit.GetPoints());
                return slotFit.GetGeometryFromParams() as Slot;
            });
            // Reading Result blocks until each started task finishes, so the shared lists are
            // complete before they are read below.
            var extractedPlane = givenPlaneInNominal ?? taskPlane?.Result;
            var extractedSlot = taskSlotNorms.Result;

            if (extractedPlane == null || extractedSlot == null)
                return false;

            // Create frame from normal and an x.  
            // NOTE: this will devote one translational DOF to matching X (so the slot will extend exactly along the projection plane).
            var frame = new NTransform();
            // Z comes from the plane normal and X from the fitted slot's X axis, so the fitted
            // slot's own tilt is replaced by the plane's orientation.
            frame.SetRotationZAxisXAxis(extractedPlane.GetDirection(), extractedSlot.Frame.GetXAxis());

            // The fitted slot origin is projected onto the plane so that the slot lies in it.
            var planeOrigin = extractedPlane.ProjectPointToPlane(extractedSlot.GetOrigin());

            frame.SetTranslation(planeOrigin);
            extractedSlot.Frame = frame;

            if (!CheckCriticalSizes(extractedSlot))
                return false;

            extractedSlot.Frame = nominalGeometry.Frame * extractedSlot.Frame;

            this.extractedGeometryInWorld = extractedSlot;
            // Both tasks have finished by this point, so the underlying list is used directly.
            this.extractionFitErrors = fitErrorsBundle.GetInternalUnSafeList();
            this.extractionResults = new FitResults(extractionFitErrors);
            extractionPointsInWorld = new List<NPoint>();
            // Plane points feed only extractionPointsInWorld, while the slot wall points go into
            // both lists.
            extractionPointsInWorldForGDT = new List<NPoint>();
            foreach (var fittedPointOnPlane in fitPointsPlane)
            {
                extractionPointsInWorld.Add(new NPoint(nominalGeometry.Frame * fittedPointOnPlane));
            }
            foreach (var fittedPointOnSlot in fitPointsSlot)
            {
                var worldPoint = new NPoint(nominalGeometry.Frame * fittedPointOnSlot);
                extractionPointsInWorld.Add(worldPoint);
                extractionPointsInWorldForGDT.Add(worldPoint);  // Only add slot fit points to GDT
            }

            return true;
        }

        private bool ExtractGeometrySectionCut()
        {
            var localizedSlot = typedNominal.MakeCopy();
            localizedSlot.InwardPositiveNormals = false;
            localizedSlot.Frame.SetIdentity();

            // Edge points must lie within planarTol on either side of the section plane and within
            // radialTol of the outline.
            var slotPtsToFit = FilterToSlotEdge(localizedSlot, this.pointsInNominalGeom, this.radialTol, -this.planarTol, this.planarTol);
            var slotFit = new SlotFit();
            var nominalPlane = new Plane();
            PushDataIntoFit(slotPtsToFit, slotFit, MaxPointCountInFit, nominalPlane);
            slotFit.SetParamsFromGeometry(localizedSlot);
            slotFit.SetDesiredPlaneDirection(localizedSlot.Frame.GetZAxis());
            if (!slotFit.RunFit())
                return false;
            int outliersRemoved = slotFit.RemoveOutliers(OutlierSigmaTolerance);
            if (outliersRemoved > 0)
            {
                logger.Debug($"Extraction Slot - rejected {outliersRemoved}");
                if (!slotFit.RunFit())
                    return false;
            }
            var resultsGeom = slotFit.GetGeometryFromParams() as Slot;
            if (resultsGeom == null)
                return false;

            if (!CheckCriticalSizes(resultsGeom))
                return false;

            resultsGeom.Frame = nominalGeometry.Frame * resultsGeom.Frame;

            this.extractedGeometryInWorld = resultsGeom;
            this.extractionFitErrors = slotFit.GetErrors().ToList();
            // Error statistics come from the fit itself, unlike the thick path, which builds them
            // from the combined error list.
            this.extractionResults = slotFit.GetFitResults();
            extractionPointsInWorld = new List<NPoint>();
            // These are the filtered input points, not the fit's own point list.
            foreach (var pt in slotPtsToFit)
            {
                extractionPointsInWorld.Add(new NPoint(this.nominalGeometry.Frame * pt));
            }
            // Both fields refer to the same list object.
            extractionPointsInWorldForGDT = extractionPointsInWorld;

            return true;
        }
        
        /// <summary>
        /// Keeps points within planarTol of plane offset 0 whose signed radial distance from the
        /// outline falls in [radialMin, radialMax].
        /// </summary>
        public static List<NPoint> FilterToSlotPlane(Slot slot, List<NPoint> ptsInSlot, double planarTol, double radialMin, double radialMax)
        {
            var ptsPlanar = GeometryExtraction.FilterToPlaneByTolerance(ptsInSlot, 0, planarTol);
            return FilterToSlotRadially(slot, ptsPlanar, radialMin, radialMax);
        }

        public static List<NPoint> FilterToSlotEdge(Slot slot, List<NPoint> ptsInSlot, double radialTol, double minDepth, double maxDepth)
        {
            // The depth bounds are negated and swapped, so the band minDepth..maxDepth becomes the
            // range -maxDepth to -minDepth.
            var ptsPlanar = GeometryExtraction.FilterToPlane(ptsInSlot, -maxDepth, -minDepth);
            return FilterToSlotRadially(slot, ptsPlanar, -radialTol, radialTol);
        }

        /// <summary>
        /// Bounds are inclusive. A point whose projection onto the slot fails yields a null
        /// distance and is dropped.
        /// </summary>
        public static List<NPoint> FilterToSlotRadially(Slot slot, List<NPoint> ptsInSlot, double minSignedDist, double maxSignedDist)
        {
            var edgePts = new List<NPoint>();
            foreach (var pt in ptsInSlot)
            {
                var signedDist = EvaluateRadialDistanceFromSlot(slot, pt);
                if (signedDist != null && signedDist >= minSignedDist && signedDist <= maxSignedDist)
                    edgePts.Add(pt);
            }
            return edgePts;
        }

        /// <summary>
        /// Example: with length 30, width 10, a through slot, radialOffset 1 and radialBandWidth 5,
        /// R is 10 and x must lie strictly within -10..10. The positive side takes y strictly
        /// between 6 and 11, the negative side takes y strictly between -11 and -6, and other
        /// points are dropped.
        /// </summary>
        public (List<NPoint> positiveRadial, List<NPoint> negativeRadial) FilterToSlotSides(List<NPoint> ptsInSlot)
        {
            var posSidePts = new List<NPoint>();
            var negSidePts = new List<NPoint>();

            var R = typedNominal.Length / 2;
            if (typedNominal.SlotType == Slot.TypeOfSlot.ThroughSlot)
                R -= typedNominal.Width / 2;
            var xMax = R;
            var xMin = -R;
            var yMax = typedNominal.Width / 2 + radialOffset;
            // yMin is the outer bound and is larger than yMax.
            var yMin = yMax + radialBandWidth;
            var negSideYMax = -yMax;
            var negSideYMin = -yMin;

            foreach (var pt in ptsInSlot)
            {
                if (pt.x > xMin && pt.x < xMax)
                {
                    if (pt.y > yMax && pt.y < yMin)
                        posSidePts.Add(pt);
                    else if (pt.y > negSideYMin && pt.y < negSideYMax)
                        negSidePts.Add(pt);
                }
            }
            return (posSidePts, negSidePts);
        }

        private static double? EvaluateRadialDistanceFromSlot(Slot slot, NPoint ptInNominalSlot)
        {
            // Z is dropped, so the distance is measured in the slot plane whatever the point's
            // depth.
            NVector unitVecInNominalSlot = new NVector(ptInNominalSlot.x, ptInNominalSlot.y, 0);

            var projResult = slot.ProjectPoint(unitVecInNominalSlot);
            if (projResult == null)
                return null;

            // The signed distance comes from the probe-offset helper, which is given only the
            // projection and the point as the probe centre.
            var comp = ProbeOffsetHelper.CompensateForProbe(new ProbeOffsetCompensationInput { probeCenter = unitVecInNominalSlot, projectionResults = projResult});
            return comp.signedDistance;
        }
    }
}
