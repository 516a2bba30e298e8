/*
 * Wraps a concrete geometry behavior and, on each build, decides which kind of feature the
 * measured points describe before handing the actual build to it. BuildIt waits on
 * AutoSenseBehavior, which filters the inputs, derives a size tolerance from the spread of the
 * points, runs line, plane, circle, sphere and cylinder fits on worker tasks, and picks a behavior
 * by comparing their RMS errors with that tolerance. When the chosen type differs from the current
 * one, settings and stored default tolerances are carried over to the new instance. Most other
 * members forward straight to SelectedBehavior, so its settings, tolerances and construction
 * methods are what callers see. The non-serialized tuning values are reset on construction and
 * after deserialization.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Logging;
using GARSALIA.Meshing;
using GARSALIA.Optimization;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CADAlignment;
using System.Diagnostics;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class AutoFeatureBehavior: GeometryBehavior, ISingleInputPlanable
    {
        [NonSerialized]
        public double absoluteTolerance;//Guessed from points if set to 0
        /// <summary>
        /// Fraction of the distance between the two farthest points that becomes the size tolerance
        /// when absoluteTolerance is 0.
        /// </summary>
        [NonSerialized]
        public double sizeRatioTolerance;
        /// <summary>
        /// minTolerance and maxTolerance clamp the size tolerance, so a very small or very large
        /// feature still gets a bounded acceptance threshold.
        /// </summary>
        [NonSerialized]
        public double minTolerance;
        [NonSerialized]
        public double maxTolerance;
        /// <summary>
        /// A sphere beats an acceptable cylinder only when sphere RMS divided by cylinder RMS is at
        /// or below this ratio.
        /// </summary>
        [NonSerialized]
        public double requiredRatioForSphereToBeatCylinder;
        /// <summary>
        /// With exactly five points, a sphere whose RMS reaches this fraction of the size tolerance
        /// is replaced by a cylinder.
        /// </summary>
        [NonSerialized]
        public double maxPercentToleranceConsumedBySphereToWinAt5Points;
        /// <summary>
        /// Once the last guess used at least this many points, the previous behavior is reused
        /// while new points stay close to it; twice this value also caps the points fed to the
        /// fits.
        /// </summary>
        [NonSerialized]
        public int maxPointsForAutoSense;
        /// <summary>
        /// Largest absolute probe-compensated distance from the current actual geometry that a
        /// point may have before the high point count shortcut is abandoned.
        /// </summary>
        [NonSerialized]
        public double sameFeatureTypeToleranceForHighPointCount;
        /// <summary>
        /// Values from the last SetDefaultTolerances call, kept so they can be pushed again into a
        /// behavior that BuildIt selects later.
        /// </summary>
        private double DefaultCriteriaTolerance;
        private double DefaultCriteriaToleranceAngle;
        private double DefaultFeatureFitTolerance;
        private double DefaultFeatureExtractionTolerance;
        private GeometryBehavior selectedBehavior;
        /// <summary>
        /// Set by BuildIt when a successful build used a different behavior type than the previous
        /// successful build; read by AutoExtractNearbyNominal.
        /// </summary>
        [NonSerialized]
        private bool behaviorChangedDuringLastComputation;
        /// <summary>
        /// Behavior instance of the last successful build; reused by the high point count shortcut
        /// and compared by type to detect a change.
        /// </summary>
        private GeometryBehavior lastSuccessfulBehavior;
        private int lastPointCount; //Number of points used in the current selectedBehavior - use to determine is auto sense should reevaluate
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AutoFeatureBehavior");

        public GeometryConstructionBehaviorSettings TypedSettings => Settings as GeometryConstructionBehaviorSettings;

        /// <summary>
        /// Starting with UnknownBehavior keeps SelectedBehavior non-null before the first build,
        /// which the forwarding members rely on.
        /// </summary>
        public AutoFeatureBehavior()
        {
            SelectedBehavior = new UnknownBehavior();
            InitializeNonSerializedMembers();
        }

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => SelectedBehavior.SelectableConstructionMethods;

        public override ConstructionMethod DesiredConstructionMethod
        {
            get => SelectedBehavior.DesiredConstructionMethod;
            set => SelectedBehavior.DesiredConstructionMethod = value;
        }

        public override ConstructionMethod LastConstructionMethod
        {
            get => SelectedBehavior.LastConstructionMethod;
            set => SelectedBehavior.LastConstructionMethod = value;
        }

        /// <summary>
        /// Settings live on the selected behavior, so swapping SelectedBehavior would change what
        /// this returns; BuildIt copies them across to keep them.
        /// </summary>
        public override ConstructionBehaviorSettings Settings
        {
            get => SelectedBehavior.Settings;
            set
            {
                if (SelectedBehavior != null)
                {
                    SelectedBehavior.Settings = value;
                }
            }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            InitializeNonSerializedMembers();
        }

        /// <summary>
        /// These values are not serialized, so deserialization resets them to these defaults rather
        /// than restoring any changed values.
        /// </summary>
        private void InitializeNonSerializedMembers()
        {
            absoluteTolerance = 0;
            sizeRatioTolerance = 0.008; 
            minTolerance = 0.003;
            maxTolerance = 0.075;
            requiredRatioForSphereToBeatCylinder = 0.5;
            maxPercentToleranceConsumedBySphereToWinAt5Points = 0.15;
            maxPointsForAutoSense = 30;
            sameFeatureTypeToleranceForHighPointCount = 0.25;
        }

        public override string DescriptiveName => Strings.SmartFeature;
        public override bool CanUseTargets => true;
        public override bool CanUseClouds => false;

        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            // AUTOSENSE
            var cancelToken = new CancellationTokenSource();
            // Waits synchronously for the sensing result; cancelling the token afterwards signals
            // any fit task still running, such as a cylinder fit whose result was not needed.
            var result = AutoSenseBehavior(data, construction, cancelToken).Result;
            cancelToken.Cancel();
            // Only a change of behavior type swaps the instance; the same type keeps the existing
            // instance and its state. Settings are copied from the old instance before the swap,
            // then the actual toy is ensured and the stored default tolerances are pushed into the
            // new one.
            if (result.GetType() != SelectedBehavior.GetType())
            {
                result.Settings.Set(SelectedBehavior.Settings);
                SelectedBehavior = result;
                construction.GetActualPhysicalToyOrAdd();
                PushDefaultTolerancesToSelectedBehavior();
            }

            // Reset before every build, so a failed build never reports a change.
            behaviorChangedDuringLastComputation = false;
            var success = SelectedBehavior.BuildIt(data, construction, spawnedChanges);
            if (success)
            {
                //Check if behavior changed
                if (lastSuccessfulBehavior?.GetType() != SelectedBehavior.GetType())
                {
                    // The first success also counts as a change, because lastSuccessfulBehavior
                    // starts null and its type compares unequal.
                    behaviorChangedDuringLastComputation = true;
                }

                lastSuccessfulBehavior = SelectedBehavior;
            }

            return success;
        }

        public override MetrologyBuildingToy MakeToy()
        {
            return SelectedBehavior.MakeToy();
        }

        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            return SelectedBehavior.GetCriteriaSetInFrame(frameOfReference);
        }

        public override (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
        {
            return SelectedBehavior.GetLastFormCheckResult();
        }

        /// <summary>
        /// The flag is only cleared by the next BuildIt, so repeated calls after one changed build
        /// remove the nominal each time.
        /// </summary>
        public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            //Delete if we have changed behaviors
            if (behaviorChangedDuringLastComputation)
            {
                parentConstruction?.RemoveNominal(true);
            }
            return SelectedBehavior.AutoExtractNearbyNominal(actualGeom);
        }

        /// <summary>
        /// Gives the current selected behavior the construction this behavior belongs to; the
        /// SelectedBehavior setter does the same for behaviors swapped in later.
        /// </summary>
        public override void MakeInputContainers(Construction construction)
        {
            base.MakeInputContainers(construction); //Must come first so that other containers end up at the bottom of the stack
            selectedBehavior.parentConstruction = construction; //Cheat because selected behavior is not really part of our purpose
        }

        /// <summary>
        /// Stored before forwarding, so a behavior chosen later by BuildIt receives the same
        /// defaults.
        /// </summary>
        public override void SetDefaultTolerances(double criteriaToleranceLength, double criteriaToleranceAngle, double featureFitTolerance, double featureExtractionTolerance)
        {
            DefaultCriteriaTolerance = criteriaToleranceLength;
            DefaultCriteriaToleranceAngle = criteriaToleranceAngle;
            DefaultFeatureFitTolerance = featureFitTolerance;
            DefaultFeatureExtractionTolerance = featureExtractionTolerance;
            PushDefaultTolerancesToSelectedBehavior();
        }

        private void PushDefaultTolerancesToSelectedBehavior()
        {
            SelectedBehavior.SetDefaultTolerances(DefaultCriteriaTolerance, DefaultCriteriaToleranceAngle, DefaultFeatureFitTolerance, DefaultFeatureExtractionTolerance);
        }

        /// <summary>
        /// Assigning always copies the current parentConstruction into the new behavior, so the
        /// swapped-in behavior can reach the construction during its build.
        /// </summary>
        public GeometryBehavior SelectedBehavior
        {
            get => selectedBehavior;
            private set {
                selectedBehavior = value;
                selectedBehavior.parentConstruction = parentConstruction; //Cheat because selected behavior is not really part of our purpose
            }
        }

        public override ToleranceSet CriteriaTolerances
        {
            get => SelectedBehavior.CriteriaTolerances;
            set => SelectedBehavior.CriteriaTolerances = value;
        }

        public override NominalOverrideSet CriteriaNominalOverrides
        {
            get => SelectedBehavior.CriteriaNominalOverrides;
            set => SelectedBehavior.CriteriaNominalOverrides = value;
        }

        /// <summary>
        /// Pairs a fit's RMS error, negative when the fit failed, with the behavior to return if
        /// that fit wins.
        /// </summary>
        private class FitTest
        {
            public double error;
            public GeometryBehavior behavior;
        }

        /// <summary>
        /// Returns a new behavior instance, or lastSuccessfulBehavior from the shortcut. Invalid or
        /// extraneous inputs give UnknownBehavior, no points give UnknownBehavior, one point gives
        /// PointBehavior and two points give LineBehavior.
        /// </summary>
        private async Task<GeometryBehavior> AutoSenseBehavior(InputBucket data, Construction construction, CancellationTokenSource cancelToken)
        {
            List<Toy> inputToys;
            // Input toys are read under the construction lock; the fits below work on the
            // extracted list without holding it.
            lock (construction)
            {
                inputToys = data.GetChildToysAndDrillContainers();
            }

            if (GeometryBehavior.CheckForInvalidConstructionInputs(inputToys))
            {
                return new UnknownBehavior();
            }

            if (data.AreAnyPhysicalInputsInvalid(inputToys))
            {
                return new UnknownBehavior();
            }

            if (CheckForExtraneousInputs(inputToys)) return new UnknownBehavior();

            // Exactly one plane among the inputs becomes the projection plane for the line and
            // circle fits.
            var validPlanes = inputToys.GetSpecificToys<PlaneToy>();
            var points = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys);

            //Avoid GD&T mess - if the number of points is too much, then return the previous result
            if (lastPointCount >= maxPointsForAutoSense && lastSuccessfulBehavior != null)
            {
                //Check if input is still valid for last toy?
                var actualGeom = construction.GetActualPhysicalToy()?.GetGeometry();
                // With no actual geometry to compare against, the previous behavior is kept
                // without checking the points.
                if (actualGeom == null) return lastSuccessfulBehavior;
                var basisData = new ProjectionBundle(new[] { actualGeom });
                bool shouldReEvaluate = false;
                foreach (var point in points)
                {
                    // Example: with the default 0.25, a point 0.3 from the current feature forces
                    // a new guess, while points all within 0.25 keep the previous behavior.
                    if (Math.Abs(basisData.ProjectPointAndCompensateForProbe(point).signedDistance) > sameFeatureTypeToleranceForHighPointCount)
                    {
                        shouldReEvaluate = true;
                        break;
                    }
                }

                //Input is still compatible - return the previous result
                if (!shouldReEvaluate)
                {
                    return lastSuccessfulBehavior;
                }
                else
                {
                    logger.Debug("Measurements don't match previously selected feature, reattempting guess with subset of pts.");
                }
            }

            // At most twice maxPointsForAutoSense points, 60 by default, go into the fits;
            // lastPointCount records this reduced count, so the shortcut above applies from the
            // next build once it reaches 30.
            points = points.GetLimitedSubset(maxPointsForAutoSense * 2).ToList();
            lastPointCount = points.Count;

            logger.Trace($"AutoFeature Compute - pts: {points.Count}");
            if (points.Count < 1) return new UnknownBehavior();
            if (points.Count == 1) return new PointBehavior();
            if (points.Count == 2) return new LineBehavior();

            var sizeTolerance = absoluteTolerance;
            if (sizeTolerance == 0)
            {
                //Use size of feature as tolerance as well
                List<NVector> extents = NVectorListExtensions.Find2FarthestPoints(points.Select(t => t.GetNVector()));
                if (extents.Count == 2)
                {
                    double maxDistance = extents[0].Distance(extents[1]);
                    // Example: farthest points 10 apart give 10 × 0.008 = 0.08, clipped down to
                    // maxTolerance 0.075; points 0.2 apart give 0.0016, raised to minTolerance
                    // 0.003.
                    sizeTolerance = maxDistance * sizeRatioTolerance;
                }
            }

            //Clip the tolerance between extrema
            sizeTolerance = Math.Min(maxTolerance, Math.Max(sizeTolerance, minTolerance));

            BoundedPlane projectionPlane = validPlanes.Count == 1 ? validPlanes[0].BoundedPlaneGeom : null;

            //Check if it is a line
            var lineError = await TestFit(new LineFit(), points, cancelToken, projectionPlane);

            // A negative error marks a failed fit, so every acceptance test checks error >= 0
            // before comparing with the tolerance. A line that fits is accepted before any plane
            // or curved fit is tried.
            if (lineError >= 0 && lineError <= sizeTolerance)
            {
                return new LineBehavior();
            }
            // Three points that are not collinear within tolerance always make a plane, unless a
            // projection plane is given.
            if (points.Count == 3 && projectionPlane == null) return new PlaneBehavior();
            var planeFitError = await TestFit(new PlaneFit(), points, cancelToken);
            double planeError = planeFitError;

            //When projecting to a plane, there are huge GD&T flaws. Assume that if a PlaneToy is specified it should outright beat all other solutions for now
            bool planeIsBest = (planeError >= 0 && planeError < sizeTolerance) || projectionPlane != null;

            // Circle, sphere and cylinder fits start together and run concurrently; sphere needs
            // at least 4 points and cylinder at least 5, and both are skipped, leaving a null
            // task, when the plane already fits or a projection plane is given.
            Task<double> circleResult =  TestFit(new CircleFit(), points, cancelToken, projectionPlane);

            Task<double> sphereResult = points.Count >= 4 && !planeIsBest ? TestFit(new SphereFit(), points, cancelToken) : null;

            Task<double> cylinderResult = points.Count >= 5 && !planeIsBest ? TestFit(new CylinderFit(), points, cancelToken) : null;

            double circleError = await circleResult;
            // A skipped sphere fit is recorded as -1, so it never wins the minimum search.
            double sphereError = sphereResult == null ? -1 : await sphereResult;

            List<FitTest> results = new List<FitTest>
            {
                new FitTest { error = circleError, behavior = new CircleBehavior() },
                new FitTest { error = sphereError, behavior = new SphereBehavior() },
            };
            
            if (projectionPlane == null) results.Add(new FitTest { error = planeError, behavior = new PlaneBehavior() }); //None of these are valid if we project to a specific plane

            // Picks the smallest non-negative error among circle, sphere and, without a projection
            // plane, plane; the cylinder is not in this list and is only consulted below.
            double fitErrorForMin = 1000000;
            GeometryBehavior minBehavior = null;
            foreach (var fitTest in results)
            {
                if (fitTest.error >= 0 && fitTest.error < fitErrorForMin)
                {
                    fitErrorForMin = fitTest.error;
                    minBehavior = fitTest.behavior;
                }
            }

            // Even the best fit must be within the size tolerance; otherwise the else branch falls
            // back to the cylinder.
            if (minBehavior != null && fitErrorForMin <= sizeTolerance)
            {
                // A plane win becomes a circle when the circle error is also below the tolerance,
                // since points on a circle also lie in a plane.
                if (minBehavior is PlaneBehavior) //Check if its a circle
                {
                    if (circleError >= 0 && circleError < sizeTolerance) return new CircleBehavior();

                    return new PlaneBehavior();
                }
                if (minBehavior is SphereBehavior)
                {
                    //Check for other candidates - circle and plane wins a tie
                    if (circleError >= 0 && circleError < sizeTolerance) return new CircleBehavior();
                    if (planeError >= 0 && planeError < sizeTolerance) return new PlaneBehavior();
                    //Check if it is actually a cylinder with points on the cap (5 point sphere can jump between options)
                    if(points.Count == 5 &&
                        sphereError >= (sizeTolerance * maxPercentToleranceConsumedBySphereToWinAt5Points))
                    {
                        // Example: tolerance 0.02 and the default 0.15 give a threshold of 0.003,
                        // so a five-point sphere RMS of 0.004 returns CylinderBehavior.
                        return new CylinderBehavior();
                    }

                    //Check if we might have too many points and end up with a sphere when it should be a cylinder
                    if (points.Count > 5) // ReSharper disable once PossibleInvalidOperationException
                    {
                        // The cylinder task exists only when the plane was not best; a missing
                        // task is treated as a failed fit.
                        double cylError = cylinderResult != null ? await cylinderResult : -1;
                        
                        logger.Trace($"AutoFeature Cylinder result RMS = {cylError}");
                        if (cylError >= 0 && cylError < sizeTolerance) //Make sure error is low enough cylinder is likely a reasonable candidate
                        {
                            // Example: sphere RMS 0.004 and cylinder RMS 0.01 give 0.4 ≤ 0.5, so
                            // sphere; cylinder RMS 0.006 gives about 0.67, so cylinder. A cylinder
                            // error that is zero within tolerance skips the division and picks
                            // cylinder.
                            if (sphereError < cylError && !cylError.IsZeroWithinTolerance() && sphereError/cylError <= requiredRatioForSphereToBeatCylinder)
                            {
                                return new SphereBehavior();
                            }
                            return new CylinderBehavior();
                        }
                    }
                }

                return minBehavior;
            }
            else //All is lost! throw cylinder because no one else could fit otherwise (cylinder so few points no sphere can be found and circle couldn't be fit)
            {
                // If the cylinder fit was never started or failed, the result is a point fitted to
                // all the points.
                double cylError = cylinderResult != null ? await cylinderResult : -1;
                
                logger.Trace($"AutoFeature2 Cylinder result RMS = {cylError}");
                if (cylError >= 0 && cylError < sizeTolerance) //Make sure error is low enough cylinder is likely a reasonable candidate
                {
                    return new CylinderBehavior();
                }
                else
                {
                    return new PointBehavior() { DesiredConstructionMethod = ConstructionMethod.FitToPoints};
                }
            }
        }


        /// <summary>
        /// Loads the points into the fit on a thread-pool task, runs Guess then RunFit with the
        /// shared token and returns -1 if either fails. With a projection plane, planar fits ignore
        /// their offset from that plane. Circle error combines each point's radial and planar error
        /// as a vector length before the RMS, so out-of-plane scatter counts against the circle;
        /// for example radial 0.003 and planar 0.004 give 0.005. Other fits return their own
        /// ErrorRMS.
        /// </summary>
        private static Task<double> TestFit(GeometryFit fit, List<PointToy> points, CancellationTokenSource token, Plane projectionPlane = null)
        {
            return Task.Run(() =>
            {
                GeometryFitHelper.PushDataIntoFit(points, fit, projectionPlane);
                if (projectionPlane != null)
                {
                    if (fit is PlanarGeometryFit planarFit)
                    {
                        planarFit.IgnorePlanarOffset = true;
                    }
                }

                if (!fit.Guess(token))
                {
                    return -1;
                }
                if (!fit.RunFit(token))
                {
                    return -1;
                }

                if (fit is CircleFit)
                {
                    return fit.points.Select((fitPoint)=> new NVector(fitPoint.errorRadial, fitPoint.errorPlanar, 0)).Select((vec)=>vec.Length()).ToList().RMS();
                }
                return fit.ErrorRMS;
            });
            
        }

        /// <summary>
        /// Returns true when any physical input is not a plane, a point-reducible toy or a point
        /// group; sensing then returns UnknownBehavior. Non-physical toys are ignored.
        /// </summary>
        private bool CheckForExtraneousInputs(List<Toy> inputToys)
        {
            var all = inputToys.OfType<PhysicalToy>().ToList();
            var planes = all.OfType<PlaneToy>().ToList();
            var remaining = all.Except(planes);
            var pts = remaining.OfType<IPointReducible>().OfType<PhysicalToy>();
            remaining = remaining.Except(pts);
            var clouds = remaining.OfType<PointGroupToy>();
            remaining = remaining.Except(clouds);
            if (remaining.Any())
            {
                logger.Warn("feature polluted - auto feature blocked");
                return true;
            }

            return false;
        }

        private bool CheckIf5PointsAreCylinderInsteadOfSphere(List<PointToy> points, double tolerance)
        {
            double maxErr = 0;
            for (int i = 0; i < points.Count; i++)
            {
                List<NVector> fourPoints = points.Where((t, j) => j != i).Select(t => new NVector(t.GetNVector())).ToList();
                // ReSharper disable once InconsistentNaming
                Sphere SS;
                string reason; //for debugging
                if (SphereFactory.MakeSphere(fourPoints[0], fourPoints[1], fourPoints[2], fourPoints[3], out SS, out reason))
                {
                    double err = points[i].GetNVector().Distance(SS.GetOrigin()) - SS.Radius;
                    maxErr = Math.Max(maxErr, Math.Abs(err));
                }

            }

            if (maxErr < tolerance) return false;
            return true;
        }

        /// <summary>
        /// After base restoration, re-links the selected behavior to the construction and lets it
        /// restore its own state; the non-serialized tuning values were already reset by
        /// OnDeserialized.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            selectedBehavior.parentConstruction = parentConstruction; //Cheat because selected behavior is not really part of our purpose

            selectedBehavior.PostDeserialize();
        }
    }
}
