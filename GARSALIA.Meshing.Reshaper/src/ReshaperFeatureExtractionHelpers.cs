/*
 * Fits planes, spheres, cylinders, circles and slots to the part of a point cloud around a picked
 * seed point, and refines nominal circles and slots against nearby points, by handing the work to
 * the ZalviRio cloud and feature routines. Each extraction copies the input points into the
 * library's cloud type, runs a seeded fit with an optional guess, and maps the fitted values back
 * into GARSALIA geometry inside a GeometryExtractionResult whose Successful flag stays false on
 * every early exit. Circle and slot extraction first fit a plane, mesh that plane's points in 2D
 * along its normal, contour the mesh and fit one shape per contour, placing the candidate nearest
 * the seed right after the plane entry. All library fits share one progress callback that reads
 * the cancellation token and a logging threshold held on the instance; the threshold is reset
 * before each library call. A token stays in effect for later calls that pass null.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Meshing;
using GARSALIA.Reshaper.Common;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace GARSALIA.Meshing.Reshaper
{
    /// <summary>
    /// Extacts parametric geometries from point cloud and returns that geometry
    /// </summary>

    internal class ReshaperFeatureExtractionHelpers : IFeatureExtractionProvider                                
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ReshaperFeatureExtractionHelpers");
        /// <summary>
        /// Progress value that the next reported step must reach before a trace line is written;
        /// reset to 0 before each library call and raised by ProgressIncrementExtract each time it
        /// is reached.
        /// </summary>
        private double ProgressRefExtract = 0;
        /// <summary>
        /// Step between logged progress values, so with the default of 20 at most one trace is
        /// written per 20 units of reported progress.
        /// </summary>
        private double ProgressIncrementExtract = 20.0;
        /// <summary>
        /// Token read by ExtractProgressCallback; the extraction methods replace it only when they
        /// receive a non-null token, so a call passing null keeps checking the token from an
        /// earlier call.
        /// </summary>
        public CancellationTokenSource LocalCancelTokenExtract { get; set; }

        /// <summary>
        /// Called immediately before each library fit so that the first progress report of that
        /// fit, which is at least 0, is always logged.
        /// </summary>
        private void ResetProgressExtract()
        {
            this.ProgressRefExtract = 0;
        }
        
        /// <summary>
        /// Passed to the library fits as their progress delegate. It logs a trace when the reported
        /// value reaches the current threshold, then raises the threshold by one increment. Example
        /// with threshold 0: a report of 0 logs and moves the threshold to 20, 15 is silent, 25
        /// logs and moves it to 40. It returns true only when a cancellation has been requested on
        /// LocalCancelTokenExtract, otherwise false.
        /// </summary>
        public bool ExtractProgressCallback ( double iCurrentStepi  )
        {
            if (  iCurrentStepi >= this.ProgressRefExtract )
            {
                logger.Trace( $"(Mesh)    ExtractProgressCallback   ProgressValue {iCurrentStepi}");
                // Only one increment is added per call, so a jump from 0 straight to 50 logs once
                // and leaves the threshold at 20, and the next report of 50 or more logs again.
                this.ProgressRefExtract = this.ProgressRefExtract + this.ProgressIncrementExtract;

            }
            // With no token set the null-conditional yields null, which ?? turns into false, so
            // the callback never asks to cancel.
            if (this.LocalCancelTokenExtract?.IsCancellationRequested ?? false)
            {
                logger.Info("(Mesh)     ExtractProgressCallback  CANCELLING!!!!!!!" );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fits a plane around the seed within planeTolerance, thins the points the fit kept down
        /// to numPointsToRepresent, and returns a BoundedPlane whose frame is the fitted origin and
        /// normal and whose bounds are the kept points. MaxError and StdDev come from the fit. A
        /// null cloud, fewer than three points, an exception or a nonzero library code all return
        /// the prefilled result with Successful false.
        /// </summary>
        public GeometryExtractionResult ExtractPlaneFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double planeTolerance, int numPointsToRepresent, Plane guess)
        {
            if (token != null)
            {
                this.LocalCancelTokenExtract = token;
            }

            Stopwatch totalSwatch = Stopwatch.StartNew();

            logger.Trace( $"(RSH) ExtractPlaneFromCloud()  BEGIN");
            Stopwatch swatch = Stopwatch.StartNew();

            BoundedPlane plane = new BoundedPlane();
            // Built before any checks so every return path hands back a result with a geometry
            // object; only the final success path sets Successful to true.
            GeometryExtractionResult returnValue = new GeometryExtractionResult() { GeometryResult = plane, Successful = false };

            if (pointCloud == null)
            {
                return returnValue;
            }

            List<NPoint> nRegionPoints = pointCloud.Points;
            // Three points is the least a plane can be fitted through, so smaller inputs are
            // rejected before the library is called.
            if (nRegionPoints == null || nRegionPoints.Count < 3)
            {
                return returnValue;
            }

            MGCloud mgRegionCloud = new MGCloud();

            // Points are copied one by one into a new library cloud; the caller's NPoint list is
            // not handed to the fit.
            for (int i = 0; i < nRegionPoints.Count; i++)
            {
                mgRegionCloud.AddPointInMemory(new MGPointT<double>(nRegionPoints[i].x, nRegionPoints[i].y, nRegionPoints[i].z));
            }

            logger.Trace($"(RSH) ExtractPlaneFromCloud() Sample Cloud Constructed  duration = {swatch.Elapsed}");
            swatch.Restart();

            // The fit is seeded with a single point, the caller's pick, wrapped in a one-element
            // array.
            MGPointT<double> seed = new MGPointT<double>(seedPoint.x, seedPoint.y, seedPoint.z);
            MGPointT<double>[] seedList = new MGPointT<double>[1] { seed };

            // Without a guess the origin and axis start at their default values; with one they
            // start from the guess frame's translation and Z axis.
            MGPointT<double> guessOrigin = new MGPointT<double>();
            MGVectorT<double> guessZAxis = new MGVectorT<double>();
            if (guess != null)
            {
                NVector origin = guess.Frame.GetTranslation();
                NUnitVector zAxis = guess.Frame.GetZAxis();
                guessOrigin = new MGPointT<double>(origin.x, origin.y, origin.z);
                guessZAxis = new MGVectorT<double>(zAxis.x, zAxis.y, zAxis.z);
            }

            MGCloud planeCloud = new MGCloud();
            float maxError = 0;
            float stdDev = 0;

            // Starts nonzero so the value only counts as success once ExtractPlane has actually
            // returned 0.
            long errorCode = 99;
            try
            {
                this.ResetProgressExtract();
                // guessOrigin and guessZAxis are passed by ref and are read afterwards as the
                // fitted origin and normal, and planeCloud receives the points the fit accepted
                // within the tolerance.
                errorCode = mgRegionCloud.ExtractPlane((float)planeTolerance, seedList, 0, ref guessOrigin, ref guessZAxis, ref maxError, ref stdDev, planeCloud, null, this.ExtractProgressCallback, out String meshDebug, null, 0);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractPlaneFromCloud: {ex} ");
                return returnValue;
            }

            // Any nonzero library code is a failure; maxError and stdDev are not copied in that
            // case.
            if (errorCode != 0)
            {
                return returnValue;
            }

            swatch.Restart();

            try
            {
                // Cuts the accepted points to the requested count before they become the plane's
                // bounding points; the count is cast to uint for the library.
                planeCloud.Reduce((uint)numPointsToRepresent, null);
            }
            catch (Exception ex)
            {
                logger.Error($"planeCloud.Reduce - exception caught: {ex}");
                return returnValue;
            }

            swatch.Restart();

            returnValue.MaxError = maxError;
            returnValue.StdDev = stdDev;

            // The plane frame is built from the by-ref values the fit wrote back, not from the
            // caller's guess.
            NUnitVector samplePlaneNormal = new NUnitVector(guessZAxis.X, guessZAxis.Y, guessZAxis.Z);
            NVector samplePlaneOrigin = new NVector(guessOrigin.X, guessOrigin.Y, guessOrigin.Z);
            plane.Frame.SetOriginAndZAxis(samplePlaneOrigin, samplePlaneNormal);

            // Walks the reduced cloud from index 0, one step per point for GetNumber points,
            // copying each coordinate into the bounding list.
            MGCloudIterator mgin = new MGCloudIterator(planeCloud, (MULongIndex)0, false);
            List<NVector> points = new List<NVector>();
            for (ulong i = 0; i < (ulong)planeCloud.GetNumber(); i++)
            {
                MGPointT<double> coord = mgin.PointCoord();          
                points.Add (new NVector(coord.X, coord.Y, coord.Z));
                mgin.Increment((MULongIndex)(ulong)1);
            }
            plane.SetBoundingPoints(points);

            swatch.Restart();

            returnValue.Successful = true;
            logger.Trace($"(RSH) ExtractPlaneFromCloud() Fit duration = {swatch.Elapsed}");

            return returnValue;
        }

        /// <summary>
        /// Fits a sphere around the seed within sphereTolerance and returns its fitted center and
        /// radius along with MaxError and StdDev. Input checks and failure handling match the plane
        /// fit: null cloud, fewer than three points, an exception or a nonzero library code leave
        /// Successful false.
        /// </summary>
        public GeometryExtractionResult ExtractSphereFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double sphereTolerance, Sphere guess)
        {
            if (token != null)
            {
                this.LocalCancelTokenExtract = token;
            }

            Stopwatch totalSwatch = Stopwatch.StartNew();

            logger.Trace( $"(RSH) ExtractSphereFromCloud()  BEGIN");
            Stopwatch swatch = Stopwatch.StartNew();

            Sphere sphere = new Sphere();
            GeometryExtractionResult returnValue = new GeometryExtractionResult() { GeometryResult = sphere, Successful = false };

            if (pointCloud == null)
            {
                return returnValue;
            }

            List<NPoint> nRegionPoints = pointCloud.Points;
            if (nRegionPoints == null || nRegionPoints.Count < 3)
            {
                return returnValue;
            }

            MGCloud mgRegionCloud = new MGCloud();

            for (int i = 0; i < nRegionPoints.Count; i++)
            {
                mgRegionCloud.AddPointInMemory(new MGPointT<double>(nRegionPoints[i].x, nRegionPoints[i].y, nRegionPoints[i].z));
            }

            logger.Trace($"(RSH) ExtractSphereFromCloud() Sample Cloud Constructed  duration = {swatch.Elapsed}");
            swatch.Restart();

            MGPointT<double> seed = new MGPointT<double>(seedPoint.x, seedPoint.y, seedPoint.z);
            MGPointT<double>[] seedList = new MGPointT<double>[1] { seed };

            MGPointT<double> guessOrigin = new MGPointT<double>();
            // Starting radius when no guess is given; with a guess the start is the guess radius,
            // passed through a float.
            double guessRadius = 1.0;
            if (guess != null)
            {
                NVector origin = guess.Frame.GetTranslation();
                float radius = (float)guess.Radius;
                guessOrigin = new MGPointT<double>(origin.x, origin.y, origin.z);
                guessRadius = radius;
            }

            MGCloud sphereCloud = new MGCloud();
            float maxError = 0;
            float stdDev = 0;

            long errorCode = 99;
            try
            {
                this.ResetProgressExtract();
                // guessOrigin and guessRadius are updated by ref and are used below as the fitted
                // center and radius.
                errorCode = mgRegionCloud.ExtractSphere((float)sphereTolerance, seedList, 0, ref guessOrigin, ref guessRadius, ref maxError, ref stdDev, sphereCloud, null, this.ExtractProgressCallback);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractSphereFromCloud: {ex} ");
                return returnValue;
            }

            if (errorCode != 0)
            {
                return returnValue;
            }

            swatch.Restart();

            returnValue.MaxError = maxError;
            returnValue.StdDev = stdDev;

            // The result sphere takes the fitted values only; sphereCloud, which received the
            // accepted points, is not read afterwards.
            NVector sphereOrigin = new NVector(guessOrigin.X, guessOrigin.Y, guessOrigin.Z);
            sphere.SetOrigin(sphereOrigin);
            sphere.Radius = guessRadius;

            returnValue.Successful = true;
            logger.Trace($"(RSH) ExtractSphereFromCloud() Fit duration = {swatch.Elapsed}");

            return returnValue;
        }

        /// <summary>
        /// Fits a cylinder around the seed within cylinderTolerance and returns it with the end
        /// points ordered relative to the seed. A guess supplies both end points and the radius as
        /// starting values. Needs at least four points; the null-cloud, exception and nonzero-code
        /// paths all return with Successful false.
        /// </summary>
        public GeometryExtractionResult ExtractCylinderFromCloud(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double cylinderTolerance, Cylinder guess)
        {
            if (token != null)
            {
                this.LocalCancelTokenExtract = token;
            }

            Stopwatch totalSwatch = Stopwatch.StartNew();

            logger.Trace( $"(RSH) ExtractCylinderFromCloud()  BEGIN");
            Stopwatch swatch = Stopwatch.StartNew();

            Cylinder cylinder = new Cylinder();
            GeometryExtractionResult returnValue = new GeometryExtractionResult() { GeometryResult = cylinder, Successful = false };

            if (pointCloud == null)
            {
                return returnValue;
            }

            List<NPoint> nRegionPoints = pointCloud.Points;
            // This fit requires at least four points, one more than the plane and sphere fits.
            if (nRegionPoints == null || nRegionPoints.Count < 4)
            {
                return returnValue;
            }

            MGCloud mgRegionCloud = new MGCloud();

            for (int i = 0; i < nRegionPoints.Count; i++)
            {
                mgRegionCloud.AddPointInMemory(new MGPointT<double>(nRegionPoints[i].x, nRegionPoints[i].y, nRegionPoints[i].z));
            }

            logger.Trace($"(RSH) ExtractCylinderFromCloud() Sample Cloud Constructed  duration = {swatch.Elapsed}");
            swatch.Restart();

            MGPointT<double> seed = new MGPointT<double>(seedPoint.x, seedPoint.y, seedPoint.z);
            MGPointT<double>[] seedList = new MGPointT<double>[1] { seed };

            // Both axis end points start at their default values unless a guess cylinder supplies
            // them through GetEndPoints.
            MGPointT<double> guessPoint1 = new MGPointT<double>();
            MGPointT<double> guessPoint2 = new MGPointT<double>();
            double guessRadius = 1.0;
            if (guess != null)
            {
                NVector p1, p2;
                guess.GetEndPoints(out p1, out p2);
                float radius = (float)guess.Radius;
                guessPoint1 = new MGPointT<double>(p1.x, p1.y, p1.z);
                guessPoint2 = new MGPointT<double>(p2.x, p2.y, p2.z);
                guessRadius = radius;
            }

            MGCloud cylinderCloud = new MGCloud();
            float maxError = 0;
            float stdDev = 0;

            long errorCode = 99;
            try
            {
                this.ResetProgressExtract();
                // The two end points and the radius are passed by ref and are read afterwards as
                // the fitted axis ends and radius.
                errorCode = mgRegionCloud.ExtractCylinder((float)cylinderTolerance, seedList, 0, ref guessPoint1, ref guessPoint2, ref guessRadius, ref maxError, ref stdDev, cylinderCloud, null, this.ExtractProgressCallback);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractSphereFromCloud: {ex} ");
                return returnValue;
            }

            if (errorCode != 0)
            {
                return returnValue;
            }

            swatch.Restart();

            returnValue.MaxError = maxError;
            returnValue.StdDev = stdDev;

            NVector origPoint = new NVector(seedPoint);
            NVector endPoint1 = new NVector(guessPoint1.X, guessPoint1.Y, guessPoint1.Z);
            NVector endPoint2 = new NVector(guessPoint2.X, guessPoint2.Y, guessPoint2.Z);

            // The end point farther from the seed is passed first. Example: seed at the origin,
            // fitted ends at distances 1 and 5, so the end at distance 5 goes first and the end at
            // distance 1, near the pick, goes second.
            if (endPoint1.Distance(origPoint) > endPoint2.Distance(origPoint))
            {
                cylinder.SetEndPoints(endPoint1, endPoint2);
            }
            else
            {
                cylinder.SetEndPoints(endPoint2, endPoint1);
            }
            cylinder.Radius = guessRadius;

            returnValue.Successful = true;
            logger.Trace($"(RSH) ExtractSphereFromCloud() Fit duration = {swatch.Elapsed}");

            return returnValue;
        }
            
        /// <summary>
        /// Fits a plane around the seed, then finds the closed contours of the plane's points and
        /// fits a circle to each, returning a list whose first entry is the plane result followed
        /// by the circles that pass GetAndQualifyCircleFomContour. The circle nearest the seed,
        /// measured as center distance minus size, sits at index 1. Unlike the single-shape
        /// methods, a null cloud, fewer than three points, an exception in either library step or a
        /// nonzero plane code return null rather than a failed result.
        /// </summary>
        public List<GeometryExtractionResult> ExtractCirclesFromCloudPlane(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double PlaneTolerance )
        {

            if (token != null)
            {
                this.LocalCancelTokenExtract = token;
            }
            Stopwatch totalSwatch = Stopwatch.StartNew();
            logger.Trace($"(RSH) ExtractFeaturesFromCloud()  BEGIN");
            Stopwatch swatch = Stopwatch.StartNew();


            List<GeometryExtractionResult> geometryExtractionResults = new List<GeometryExtractionResult>();
            List<GeometryExtractionResult> returnValue = new List<GeometryExtractionResult>();
            BoundedPlane plane = new BoundedPlane();
            GeometryExtractionResult geometryExtractionResult = new GeometryExtractionResult() { GeometryResult = plane, Successful = false };


            if (pointCloud == null)
            {
                // Callers must handle a null list here, not an empty one.
                return null;
            }

            List<NPoint> nRegionPoints = pointCloud.Points;
            if (nRegionPoints == null || nRegionPoints.Count < 3)
            {
                return null;
            }
            MGCloud mgRegionCloud = new MGCloud();
            // The cloud built on the previous line is replaced by the converted point list.
            mgRegionCloud = Operations.ConvertNPointListToGCloud(nRegionPoints);

            swatch.Restart();
            
            #region Fit Circles
            MGPointT<double> seed = new MGPointT<double>(seedPoint.x, seedPoint.y, seedPoint.z);
            MGPointT<double>[] seedList = new MGPointT<double>[1] { seed };
            MGPointT<Double> center = new MGPointT<double>();
            MGVectorT<Double> normal = new MGVectorT<Double>();

            MGCloud planeCloud = new MGCloud();
            float maxError = 0;
            float stdDev = 0;

            long errorCode = 99;
            try
            {
                this.ResetProgressExtract();
                // center and normal come back by ref as the fitted plane; they drive both the 2D
                // meshing direction and the projection of each contour below.
                errorCode = mgRegionCloud.ExtractPlane((float)PlaneTolerance, seedList, 0, ref center, ref normal, ref maxError, ref stdDev, planeCloud, null, this.ExtractProgressCallback, out String meshDebug, null, 0);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractFeaturesFromCloud: {ex} ");
                return null;
            }
            if (errorCode != 0)
            {
                return null;
            }

            // Once the plane fit succeeds, the list always starts with this plane entry at index
            // 0, even if no circle is found.
            geometryExtractionResult.Successful = true;
            geometryExtractionResults.Add(geometryExtractionResult);


            IList<IMGMultiLine> listOfLocalResults2 = new List<IMGMultiLine>();
            try
            {
                this.ResetProgressExtract();
                IMGPolyhedronStatic mgps = new MGPolyhedronStatic();
                // Meshes the accepted plane points in 2D along the fitted normal with a size of
                // one hundredth of the tolerance (a tolerance of 0.5 gives 0.005), then extracts
                // the mesh's contour lines. Each contour is a candidate circle boundary.
                listOfLocalResults2 = mgps.MeshIn2DWithDirection(planeCloud, normal, (float)PlaneTolerance * 0.01f, this.ExtractProgressCallback, 2).ContourPolyhedron(MContourExtractionOptions.FullyCovered);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractFeaturesFromCloud: {ex} ");
                return null;
            }
            for (int i = 0, loopCount = listOfLocalResults2.Count; i < loopCount; i++)
            {
                // A null return means the circle fit threw; an unsuccessful one failed the quality
                // filter. Both are dropped.
                GeometryExtractionResult circleResult = GetAndQualifyCircleFomContour(listOfLocalResults2[i], center, normal);
                if (circleResult != null && circleResult.Successful)
                {
                    // The first accepted circle goes straight to index 1, right after the plane.
                    if (geometryExtractionResults.Count == 1)
                    {
                        geometryExtractionResults.Add(circleResult);
                    }
                    else if (geometryExtractionResults.Count > 1)
                    {
                        NVector first = new NVector(circleResult.GeometryResult.GetOrigin());
                        double? firstBoundingTol = circleResult.GeometryResult.GetSize();
                        NVector second = new NVector(geometryExtractionResults[1].GeometryResult.GetOrigin());
                        double? secondBoundingTol = geometryExtractionResults[1].GeometryResult.GetSize();

                        // Distance from the seed minus the circle's size. GetSize is nullable, so
                        // a missing size makes the whole difference null.
                        var dist1 = seedPoint.Distance(new NPoint(first.x, first.y, first.z)) - firstBoundingTol;
                        var dist2 = seedPoint.Distance(new NPoint(second.x, second.y, second.z)) - secondBoundingTol;
                        // A lifted comparison with a null operand is false, so a circle with no
                        // size is appended. Example: the circle at index 1 is 10 from the seed
                        // with size 2, giving 8; a new circle 5 away with size 1 gives 4 and is
                        // inserted at index 1, moving the old one to index 2. Later entries are
                        // not sorted among themselves.
                        if (dist1 < dist2 && dist1 != null && dist2 != null)
                        {
                            geometryExtractionResults.Insert(1, circleResult);
                        }
                        else
                        {
                            geometryExtractionResults.Add(circleResult);
                        }
                    }
                }
            }
            #endregion Fit Circles
            return geometryExtractionResults;
        }

        /// <summary>
        /// Flattens one contour onto the plane given by ProjectionPoint and ProjectionPlaneNormal,
        /// fits a best circle to its points, and reports whether that circle is tight and sized
        /// plausibly for the contour. Returns null only when the fit throws; otherwise a result
        /// carrying the circle and its errors, with Successful set only after the filter passes.
        /// </summary>
        public GeometryExtractionResult GetAndQualifyCircleFomContour( IMGMultiLine ContourLine, MGPointT<double> ProjectionPoint, MGVectorT<double> ProjectionPlaneNormal )
        {
            #region Local Try
            // Projecting first keeps every contour point on the fitted plane, so the circle fit is
            // not skewed by out-of-plane noise.
            ContourLine.Projection(ProjectionPoint, ProjectionPlaneNormal, null);
            ZalviRio.Cloud.IMGCloud LocalOutputCloud = new MGCloud();
            ContourLine.GetCloud(LocalOutputCloud);

            MGPointT<Double> circleCenterRef = new MGPointT<Double>();
            MGVectorT<Double> circleNormalRef = new MGVectorT<Double>();
            Double radiusRef = 0;
            uint circleAlgorithm = 0;
            float maxErrorRef = 0;
            float stdDevRef = 0;
            try
            {
                this.ResetProgressExtract();
                // The center, normal, radius and error values are passed by ref and receive the
                // fitted circle; circleAlgorithm 0 is passed unchanged to the library.
                LocalOutputCloud.BestCircle(circleAlgorithm, ref circleCenterRef, ref circleNormalRef, ref radiusRef, 0, false, ref maxErrorRef, ref stdDevRef, null, null, null, ExtractProgressCallback);
            }
            catch (Exception ex)
            {
                logger.Error( $"CAUGHT: ExtractFeaturesFromCloud: {ex} " );
                return null;
            }

            // SizeRatio is the radius divided by the contour cloud's largest dimension, the same
            // ratio the filter below limits to 4.
            logger.Trace( $"(RSH) ExtractFeaturesFromCloud()  Circle Stats = #pts {LocalOutputCloud.GetNumber()}   StdDev = {stdDevRef}   MaxErr = {maxErrorRef} SizeRatio = {radiusRef / LocalOutputCloud.GetMaxDimension()}" );

            Circle localCircle = new Circle();
            localCircle.Radius = radiusRef;
            localCircle.Frame.SetOriginAndZAxis(new NVector(circleCenterRef.X, circleCenterRef.Y, circleCenterRef.Z), new NUnitVector(circleNormalRef.X, circleNormalRef.Y, circleNormalRef.Z));

            // The errors are stored even when the circle is then rejected, so callers can inspect
            // why a failed candidate fit badly.
            GeometryExtractionResult returnValue = new GeometryExtractionResult() { GeometryResult = localCircle, MaxError = (double)maxErrorRef, StdDev = (double)stdDevRef, Successful = false };

            //filter zero gap circles
            if (stdDevRef > 0.10 * radiusRef || maxErrorRef > 0.20 * radiusRef || LocalOutputCloud.GetNumber() < 10 || radiusRef / LocalOutputCloud.GetMaxDimension() > 4)
            {
                // Rejected when stdDev exceeds 10% of the radius, maxError exceeds 20%, the
                // contour has fewer than 10 points, or the radius is over 4 times the cloud's
                // largest dimension. Example: with radius 5, stdDev must be at most 0.5 and
                // maxError at most 1.0.
                return returnValue;
            }

            logger.Trace("(RSH) ExtractFeaturesFromCloud() Passed" );

            returnValue.Successful = true;
            #endregion Local Try

            return returnValue;
        }


        /// <summary>
        /// Fits a plane around the seed, contours its points as in ExtractCirclesFromCloudPlane,
        /// then fits a round slot or a rectangle to each contour after the first, depending on
        /// Roundslot. Slots that are too far from the seed, too close to a circle (round only) or
        /// too loose are skipped. The plane entry comes first and the nearest slot center sits at
        /// index 1. Returns null on bad input, a nonzero plane code or any exception, including one
        /// from a single contour's fit.
        /// </summary>
        public List<GeometryExtractionResult> ExtractSlotsFromCloudPlane(CancellationTokenSource token, NPointCloud pointCloud, NPoint seedPoint, double Tolerance, bool Roundslot )
        {


            if (token != null)
            {
                this.LocalCancelTokenExtract = token;
            }
            Stopwatch totalSwatch = Stopwatch.StartNew();
            logger.Trace($"(RSH) ExtractFeaturesFromCloud()  BEGIN");
            Stopwatch swatch = Stopwatch.StartNew();


            List<GeometryExtractionResult> returnValue = new List<GeometryExtractionResult>();
            BoundedPlane plane = new BoundedPlane();
            GeometryExtractionResult geometryExtractionResult = new GeometryExtractionResult() { GeometryResult = plane, Successful = false };


            if (pointCloud == null)
            {
                return null;
            }

            List<NPoint> nRegionPoints = pointCloud.Points;
            if (nRegionPoints == null || nRegionPoints.Count < 3)
            {
                return null;
            }
            MGCloud mgRegionCloud = new MGCloud();
            // The cloud built on the previous line is replaced by the converted point list.
            mgRegionCloud = Operations.ConvertNPointListToGCloud(nRegionPoints);

              #region Fit Slots
            MGPointT<double> seed = new MGPointT<double>(seedPoint.x, seedPoint.y, seedPoint.z);
            MGPointT<double>[] seedList = new MGPointT<double>[1] { seed };
            MGPointT<Double> center = new MGPointT<double>();
            MGVectorT<Double> normal = new MGVectorT<Double>();

            MGCloud planeCloud = new MGCloud();
            float maxError = 0;
            float stdDev = 0;

            long errorCode = 99;
            try
            {
                this.ResetProgressExtract();
                // center and normal receive the fitted plane by ref and are reused for meshing and
                // for projecting every contour.
                errorCode = mgRegionCloud.ExtractPlane((float)Tolerance, seedList, 0, ref center, ref normal, ref maxError, ref stdDev, planeCloud, null, this.ExtractProgressCallback, out string meshDebug, null, 0);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractFeaturesFromCloud: {ex} ");
                return null;
            }
            if (errorCode != 0)
            {
                return null;
            }

            // The plane entry is index 0 of the returned list whenever the plane fit succeeds.
            geometryExtractionResult.Successful = true;
            returnValue.Add(geometryExtractionResult);


            IList<IMGMultiLine> listOfLocalResults2 = new List<IMGMultiLine>();
            try
            {
                this.ResetProgressExtract();
                IMGPolyhedronStatic mgps = new MGPolyhedronStatic();
                // Same meshing as the circle search: 2D along the plane normal at a hundredth of
                // Tolerance, followed by contour extraction.
                listOfLocalResults2 = mgps.MeshIn2DWithDirection(planeCloud, normal, (float)Tolerance * 0.01f, this.ExtractProgressCallback, 2).ContourPolyhedron(MContourExtractionOptions.FullyCovered);
            }
            catch (Exception ex)
            {
                logger.Error($"CAUGHT: ExtractFeaturesFromCloud: {ex} ");
                return null;
            }

            for (int i = 0, loopCount = listOfLocalResults2.Count; i < loopCount; i++)
            {
                // The contour at index 0 is never fitted; only later contours become slot
                // candidates.
                if (i != 0)
                {
                    //Extract a slot from controur results
                    IMGMultiLine ContourLine = listOfLocalResults2[i];
                    // Each contour is projected onto the fitted plane before its points are
                    // gathered into a cloud for fitting.
                    ContourLine.Projection(center, normal, null);
                    IMGCloud LocalOutputCloud = new MGCloud();
                    ContourLine.GetCloud(LocalOutputCloud);

                    uint circleAlgorithm = 0;
                    MGPointT<Double> RectangleCenterRef = new MGPointT<Double>();
                    MGVectorT<Double> LengthDirRef = new MGVectorT<Double>();
                    MGVectorT<Double> WidthDirRef = new MGVectorT<Double>();
                    // Starting length 2 and width 0.5 are passed by ref and overwritten by the
                    // fit; the later filters read the fitted values.
                    Double LengthRef = 2;
                    Double WidthRef = 0.5;
                    // Both force modes are set to EXTEND_MINIMIZE_BOUNDARY; only the one matching
                    // Roundslot is passed to its fit.
                    MBestRectangleForce forceRectangle = MBestRectangleForce.EXTEND_MINIMIZE_BOUNDARY;
                    MBestRoundSlotForce forceSlot = MBestRoundSlotForce.EXTEND_MINIMIZE_BOUNDARY;
                    float maxErrorRef = 0;
                    float stdDevRef = 0;

                    if (Roundslot == true)
                    {
                        try
                        {
                            this.ResetProgressExtract();
                            // A throw here returns null for the whole call, discarding the plane
                            // and any slots already accepted.
                            LocalOutputCloud.BestRoundSlot(circleAlgorithm, forceSlot, ref RectangleCenterRef, ref LengthDirRef, ref WidthDirRef, ref LengthRef, ref WidthRef, ref maxErrorRef, ref stdDevRef);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"CAUGHT: ExtractFeaturesFromCloud3: {ex} ");
                            return null;
                        }
                        
                    }
                    else
                    {
                        try
                        {
                            this.ResetProgressExtract();
                            // Square slots are fitted as a best rectangle with the same center,
                            // direction and size outputs as the round-slot fit.
                            LocalOutputCloud.BestRectangle(circleAlgorithm, forceRectangle, ref RectangleCenterRef, ref LengthDirRef, ref WidthDirRef, ref LengthRef, ref WidthRef, ref maxErrorRef, ref stdDevRef, null, null, null);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"CAUGHT: ExtractFeaturesFromCloud: {ex} ");
                            return null;
                        }
                    }
                    
                    //filter slots that might be too far
                    var dist = new NVector(RectangleCenterRef.X, RectangleCenterRef.Y, RectangleCenterRef.Z).Distance(new NVector(seedPoint.x, seedPoint.y, seedPoint.z));
                    // A slot whose center lies more than 1.5 times its length from the seed is
                    // skipped. Example: length 10, center 16 away, so it is skipped; 14 away would
                    // go on to the next checks.
                    if (dist > LengthRef * 1.5)
                    {
                        logger.Trace($"(RSH) ExtractFeaturesFromCloud() {i} Skipped   dist = {dist}  ioSlotLength = {LengthRef}");
                    }
                    //filter slots that are too close to the circle
                    else if (Roundslot == true && WidthRef * 1.05 > LengthRef)
                    {
                        // Round slots only: when 1.05 times the width exceeds the length the shape
                        // is nearly a circle. Example: width 9.6 and length 10 give 10.08, which
                        // exceeds 10, so it is skipped.
                        logger.Trace($"(RSH) ExtractFeaturesFromCloud() {i} Skipped   - RoundSlot too close to a circle in size , ioSlotLength = {WidthRef}  ioSlotLength = {LengthRef}");
                    }
                    //filter slot that have no gap
                    else
                    {
                        logger.Trace($"(RSH) ExtractFeaturesFromCloud() {i} Slot Stats = #pts {LocalOutputCloud.GetNumber()}   StdDev = {stdDevRef}   MaxErr = {maxErrorRef} SizeRatio = {WidthRef / LocalOutputCloud.GetMaxDimension()}");
                        
                        // Round slots need at least 25 contour points, square slots at least 10.
                        int minPointCount = Roundslot ? 25 : 10;
                        // Skipped when stdDev or maxError exceeds 20% of the width or the point
                        // count is under the minimum. Example: width 2 allows at most 0.4 for
                        // each.
                        if (stdDevRef > 0.20 * WidthRef || maxErrorRef > WidthRef * 0.20 || LocalOutputCloud.GetNumber() < minPointCount)
                        {
                            logger.Trace($"(RSH) ExtractFeaturesFromCloud() {i} Skipped  width = {WidthRef}  length = {LengthRef}  StdDev = {stdDevRef}  MaxError = {maxErrorRef}");
                        }
                        else
                        {
                            logger.Trace($"(RSH) ExtractFeaturesFromCloud() {i} Passed");

                            Slot localSlot = new Slot();
                            localSlot.Length = LengthRef;
                            localSlot.Width = WidthRef;
                            // Roundslot false gives a Square slot, true a Round slot.
                            localSlot.SlotType = (Roundslot == false ? Slot.TypeOfSlot.Square : Slot.TypeOfSlot.Round);

                            // The slot frame places X along the fitted width direction and Z along
                            // the length direction, with the origin at the fitted center.
                            NTransform newTransSlot = new NTransform();
                            newTransSlot.SetTranslation(new NVector(RectangleCenterRef.X, RectangleCenterRef.Y, RectangleCenterRef.Z));
                            NUnitVector xAxis = new NUnitVector(WidthDirRef.X, WidthDirRef.Y, WidthDirRef.Z);
                            NUnitVector zAxis = new NUnitVector(LengthDirRef.X, LengthDirRef.Y, LengthDirRef.Z);
                            NUnitVector yAxis = new NUnitVector();
                            // Y is Z cross X, which completes a right-handed frame from the two
                            // fitted directions.
                            yAxis.Cross(zAxis, xAxis);
                            newTransSlot.SetAxes(xAxis, yAxis, zAxis);
                            localSlot.Frame.Set(newTransSlot);


                            GeometryExtractionResult slotResult = new GeometryExtractionResult() { GeometryResult = localSlot, MaxError = (double)maxErrorRef, StdDev = (double)stdDevRef, Successful = true };
                            // Ordered like the circles but on plain center distance from the seed:
                            // a slot nearer than the one at index 1 is inserted there, otherwise
                            // it is appended.
                            if (returnValue.Count == 1)
                            {
                                returnValue.Add(slotResult);
                            }
                            else if (returnValue.Count > 1)
                            {
                                NVector first = new NVector(localSlot.Frame.GetTranslation());
                                NVector second = new NVector(returnValue[1].GeometryResult.Frame.GetTranslation());
                                if (seedPoint.Distance(new NPoint(first.x, first.y, first.z)) < seedPoint.Distance(new NPoint(second.x, second.y, second.z)))
                                {
                                    returnValue.Insert(1, slotResult);
                                }
                                else
                                {
                                    returnValue.Add(slotResult);
                                }
                            }
                        }
                    }
                }
            }
            #endregion Fit Slots

            return returnValue;
        }

        /// <summary>
        /// Refines a nominal circle against nearby points with the library's expecting comparison,
        /// using only points whose gap to the nominal lies between radialOffset and radialOffset +
        /// radialBandWidth. On success it writes the fitted center, normal and radius onto the
        /// circle it returns, with MaxError and StdDev reported as 0. A missing nominal size,
        /// failed conversion, exception, nonzero result or missing fitted normal return Successful
        /// false.
        /// </summary>
        public GeometryExtractionResult ExtractThinCircle(CancellationTokenSource token, Circle nominalCircle, List<NPoint> pointCloud, double radialOffset, double radialBandWidth)
        {
            Circle modifiedCircle = new Circle();
            // modifiedCircle is assigned nominalCircle, so the fitted values are written onto
            // whatever nominalCircle refers to.
            modifiedCircle = nominalCircle;
            GeometryExtractionResult returnValue = new GeometryExtractionResult { GeometryResult = modifiedCircle, Successful = false };
            NVector localReduciblePt = nominalCircle.GetReduciblePoint();
            NUnitVector localNormal = nominalCircle.GetDirection();
            var localRadius = nominalCircle.GetSize();
            // The nominal radius comes from the nullable GetSize; with no size there is nothing to
            // compare against.
            if (!localRadius.HasValue)
            {
                return returnValue;
            }
            double localDouble = (double)localRadius.Value;

            MGPointT<double> circleOrigin = new MGPointT<double>(localReduciblePt.x, localReduciblePt.y, localReduciblePt.z);
            MGVectorT<double> circleNormal = new MGVectorT<double>(localNormal.x, localNormal.y, localNormal.z);
            MFCircle previewCircle = new MFCircle();
            // The nominal for the comparison is built from the circle's reducible point, direction
            // and radius.
            previewCircle.Init(circleOrigin, circleNormal, localDouble);

            MMF_Circle localFeatureForExpecting = new MMF_Circle();
            localFeatureForExpecting.SetNominal(previewCircle);

            double minGap = radialOffset;
            // Gap band limits. Example: offset 0.2 and band 0.5 give a minimum gap of 0.2 and a
            // maximum of 0.7.
            double maxGap = radialOffset + radialBandWidth;
            MInputParameter inputParameter = new MInputParameter();

            // Selects the circle comparison processing before the gap values are applied in the
            // compute call.
            inputParameter.SetProcessingName(MProcessingName.EXPECTING_COMPARISON_CIRCLE);
            inputParameter.SetValue(MInputParameterId.MIN_GAP, minGap);
            inputParameter.SetValue(MInputParameterId.MAX_GAP, maxGap);
            MOutputInformation outputInformation = new MOutputInformation();
            MGCloud LocalCloud = new MGCloud();
            LocalCloud = Operations.ConvertNPointListToGCloud(pointCloud);
            if (LocalCloud == null)
            {
                return returnValue;
            }

            long result = 0;
            try
            {
                // Runs the expecting computation on the converted cloud; 0 is treated as success.
                result = localFeatureForExpecting.SpecificCompute(MComputationMethod.Expecting, inputParameter, outputInformation, LocalCloud);
            }
            catch (Exception ex)
            {
                logger.Error($"ComparisonCircle.SpecificCompute - exception caught: {ex}");
                return returnValue;
            }
            if (result != 0)
            {
                return returnValue;
            }
            IMFCircle istatus0TestNom = localFeatureForExpecting.getNominal();

            // The fitted circle comes from getResult; the nominal read just above is not used
            // further.
            IMFCircle circleResult = localFeatureForExpecting.getResult();
            MGPointT<double> origin = circleResult.GetCenter();
            MGVectorT<double>? localNormalResult = circleResult.GetNormalDir();

            NVector rNominalPlanePoint = new NVector(origin.X, origin.Y, origin.Z);
            // The fitted normal is nullable, and without it the frame cannot be set, so the call
            // fails.
            if (!localNormalResult.HasValue)
            {
                return returnValue;
            }
            MGVectorT<double> rNominalPlaneNormal = new MGVectorT<double>(localNormalResult.Value);
            NUnitVector theNormal = new NUnitVector(rNominalPlaneNormal.X, rNominalPlaneNormal.Y, rNominalPlaneNormal.Z);

            // The fitted center becomes the origin and the fitted normal the Z axis; the radius is
            // taken from the result.
            modifiedCircle.Frame.SetOriginAndZAxis(rNominalPlanePoint, theNormal); modifiedCircle.Radius = circleResult.GetRadius();


            return new GeometryExtractionResult
            {
                GeometryResult = modifiedCircle,
                MaxError = 0,
                StdDev = 0,
                Successful = true
            };
        }

        /// <summary>
        /// Refines a nominal round or square slot against nearby points with the expecting
        /// comparison, in the same gap band as ExtractThinCircle. The slot's reducible point, Z
        /// axis, X axis, width and length seed the nominal, and the fitted center, axes, width and
        /// length are written back. The slot type is kept. Conversion failure, an exception, a
        /// nonzero result or a missing fitted normal or X axis return Successful false.
        /// </summary>
        public GeometryExtractionResult ExtractThinSlot(CancellationTokenSource token, Slot nominalSlot, List<NPoint> pointCloud, double radialOffset, double radialBandWidth)
        {
            Slot modifiedSlot = new Slot();
            // modifiedSlot is assigned nominalSlot, so the fitted values are written onto whatever
            // nominalSlot refers to.
            modifiedSlot = nominalSlot;
            GeometryExtractionResult returnValue = new GeometryExtractionResult { GeometryResult = modifiedSlot, Successful = false };
            NVector localReduciblePt = nominalSlot.GetReduciblePoint();
            // The nominal's normal and X direction are read from the slot's Transform, its Z and X
            // axes.
            NUnitVector localNormal = nominalSlot.Transform.GetZAxis();
            NUnitVector localXAxis = nominalSlot.Transform.GetXAxis();
            double localWidth = nominalSlot.Width;
            double localLength = nominalSlot.Length;

            MGPointT<double> guessCenter = new MGPointT<double>(localReduciblePt.x, localReduciblePt.y, localReduciblePt.z);
            MGVectorT<double> guessNormal = new MGVectorT<double>(localNormal.x, localNormal.y, localNormal.z);
            MGVectorT<double> guessXAxis = new MGVectorT<double>(localXAxis.x, localXAxis.y, localXAxis.z);

            double minGap = radialOffset;
            // Example: offset 0.1 and band 0.3 give a gap band from 0.1 to 0.4.
            double maxGap = radialOffset + radialBandWidth;
            MInputParameter inputParameter = new MInputParameter();
            inputParameter.SetValue(MInputParameterId.MIN_GAP, minGap);
            inputParameter.SetValue(MInputParameterId.MAX_GAP, maxGap);
            // Both expecting flags are set to false for every slot, round or square; the
            // processing name is chosen per type below.
            inputParameter.SetValue(MInputParameterId.EXPECTING_DISPLAY_OUTLIERS, false);
            inputParameter.SetValue(MInputParameterId.EXPECTING_RECOMPUTE, false);

            MOutputInformation outputInformation = new MOutputInformation();

            MGCloud LocalCloud = new MGCloud();
            LocalCloud = Operations.ConvertNPointListToGCloud(pointCloud);
            if (LocalCloud == null)
            {
                return returnValue;
            }

            MGPointT<double> circleCenter = new MGPointT<double>();
            // The normal and X direction are nullable because the fitted results may lack them;
            // both are checked before the frame is set.
            MGVectorT<double>? circleNormal = new MGVectorT<double>();
            MGVectorT<double>? circleXAxis = new MGVectorT<double>();
            double circleWidth = 0;
            double circleLength = 0;

            // Records which branch ran, 0 for round and 1 for square, so the slot type can be set
            // again after fitting.
            int SlotType = 0;
            NVector rNominalPlanePoint = new NVector();
            // Round and square slots use separate nominal, feature and processing types but the
            // same inputs and outputs.
            if (nominalSlot.SlotType == Slot.TypeOfSlot.Round)
            {
                IMFRoundSlot localFeatureNominal = new MFRoundSlot();
                // The nominal is initialised with length before width, matching the Init argument
                // order for both slot kinds.
                localFeatureNominal.Init(guessCenter, guessNormal, guessXAxis, localLength, localWidth);
                MMF_RoundSlot localFeatureForExpecting = new MMF_RoundSlot();
                localFeatureForExpecting.SetNominal(localFeatureNominal);

                inputParameter.SetProcessingName(MProcessingName.EXPECTING_COMPARISON_ROUND_SLOT);
                long result = 0;
                try
                {
                    result = localFeatureForExpecting.SpecificCompute(MComputationMethod.Expecting, inputParameter, outputInformation, LocalCloud);
                }
                catch (Exception ex)
                {
                    logger.Error($"ComparisonRoundSlot.SpecificCompute - exception caught: {ex}");
                    return returnValue;
                }
                if (result != 0)
                {
                    return returnValue;
                }
                IMFRoundSlot istatus0TestNom = localFeatureForExpecting.getNominal();

                IMFRoundSlot roundSlotResult = localFeatureForExpecting.getResult();
                circleCenter = roundSlotResult.GetCenter();
                circleNormal = roundSlotResult.GetNormalDir();
                circleXAxis = roundSlotResult.GetXDir();
                circleWidth = roundSlotResult.GetWidth();
                circleLength = roundSlotResult.GetLength();

                SlotType = 0;
            }
            else
            {
                IMFSquareSlot localFeatureNominal = new MFSquareSlot();
                localFeatureNominal.Init(guessCenter, guessNormal, guessXAxis, localLength, localWidth);
                MMF_SquareSlot localFeatureForExpecting = new MMF_SquareSlot();
                localFeatureForExpecting.SetNominal(localFeatureNominal);

                inputParameter.SetProcessingName(MProcessingName.EXPECTING_COMPARISON_SQUARE_SLOT);
                long result = 0;
                try
                {
                    result = localFeatureForExpecting.SpecificCompute(MComputationMethod.Expecting, inputParameter, outputInformation, LocalCloud);
                }
                catch (Exception ex)
                {
                    logger.Error($"ComparisonSquareSlot.SpecificCompute - exception caught: {ex}");
                    return returnValue;
                }
                if (result != 0)
                {
                    return returnValue;
                }
                IMFSquareSlot istatus0TestNom = localFeatureForExpecting.getNominal();

                // Center, directions and sizes are taken from the fitted result; the nominal read
                // just above is not used further.
                IMFSquareSlot squareSlotResult = localFeatureForExpecting.getResult();
                circleCenter = squareSlotResult.GetCenter();
                circleNormal = squareSlotResult.GetNormalDir();
                circleXAxis = squareSlotResult.GetXDir();
                circleWidth = squareSlotResult.GetWidth();
                circleLength = squareSlotResult.GetLength();

                SlotType = 1;
            }

            rNominalPlanePoint = new NVector(circleCenter.X, circleCenter.Y, circleCenter.Z);
            // Each missing fitted direction returns the prefilled failure result; any earlier
            // changes to the slot are not undone.
            if (!circleNormal.HasValue)
            {
                return returnValue;
            }
            MGVectorT<double> rNominalPlaneNormal = new MGVectorT<double>(circleNormal.Value);
            if (!circleXAxis.HasValue)
            {
                return returnValue;
            }
            MGVectorT<double> rNominalXAXis = new MGVectorT<double>(circleXAxis.Value);
            NUnitVector theNormal = new NUnitVector(rNominalPlaneNormal.X, rNominalPlaneNormal.Y, rNominalPlaneNormal.Z);
            NUnitVector theXAxis = new NUnitVector(rNominalXAXis.X, rNominalXAXis.Y, rNominalXAXis.Z);
            // The fitted center becomes the origin, the fitted normal the Z axis, and the fitted X
            // direction sets the in-plane orientation.
            modifiedSlot.Transform.SetOriginZAxisAndClockX(rNominalPlanePoint, theNormal, theXAxis);
            modifiedSlot.Width = circleWidth;
            modifiedSlot.Length = circleLength;
            // Sets the type from the branch flag, so it always matches the nominal slot's type.
            if (SlotType == 0)
            {
                modifiedSlot.SlotType = Slot.TypeOfSlot.Round;
            }
            else
            {
                modifiedSlot.SlotType = Slot.TypeOfSlot.Square;
            }

            // MaxError and StdDev are reported as 0 because the comparison's error values are not
            // read back.
            returnValue = new GeometryExtractionResult
            {
                GeometryResult = modifiedSlot,
                MaxError = 0,
                StdDev = 0,
                Successful = true
            };

            return returnValue;
        }

    }
}
