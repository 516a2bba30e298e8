/*
 * Fits a cylinder, given as an axis point, a unit axis direction and a radius, to measured points,
 * and can also produce a starting guess for that fit. A least-squares fit goes through the base
 * solver, which drives this class through its parameter callbacks: GetSystemSize, GetXFromObject,
 * SetObjectFromX, GetPerturbationValues and EvaluateSystem. The other fit types are handed to the
 * external geometry fit provider. A guess tries a grid of candidate axis directions in parallel,
 * solves each on a few far-apart points and keeps the one with the lowest error on a larger
 * subset. The axis point is stored relative to DataCentroid, so the centroid is computed before
 * any parameters are read or written. CylinderGuessFit supplies the algebraic per-direction solve
 * used by the grid search.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using GARSALIA.Geometry;
namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// Holds the axis point, direction and radius as its fit state, with MeasuredOutside,
    /// IgnoreOffset and the inward-normal override from the base class deciding the sign of each
    /// point's error.
    /// </summary>
    public class CylinderFit : GeometryFit
    {

        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CylinderFit");

        /// <summary>
        /// LeastSquares runs the base iterative solver; the other two values go to the geometry fit
        /// provider through MapFitTypeToCylinderFitMethod.
        /// </summary>
        public enum FitType { LeastSquares, MinCircumscribe, MaxInscribe };
        public FitType desiredFitType = FitType.LeastSquares;

        /// <summary>
        /// Axis point relative to DataCentroid; GetGeometryFromParams adds the centroid back and
        /// IsDirectionInward does the same.
        /// </summary>
        NVector localBegin = new NVector();
        NUnitVector direction = new NUnitVector();
        double radius = 1.0;
        /// <summary>
        /// Selects the grid guess built on CylinderGuessFit in Guess; it starts true and nothing in
        /// this class assigns it again.
        /// </summary>
        bool useTaubin = true;

        /// <summary>
        /// When set, the radius drops out of the solver's variables (five instead of six), is
        /// passed to the provider as fixed, and overwrites any guessed radius.
        /// </summary>
        public double? LockRadius { get; set; }

        public CylinderFit() : base()
        {
            LockRadius = null;
        }

        /// <summary>
        /// Mean perpendicular distance from the points to the line through localBegin along
        /// direction; the conventional guess uses it as the starting radius for each candidate
        /// axis.
        /// </summary>
        private double EstimateRadiusUsingCurrentAxis()
        {
            var pointsInCentroid = points.Select(fitPoint => fitPoint.GetNVector()).ToList();
            return pointsInCentroid.Select(p => p.DistanceFromAxisToPoint(localBegin, direction)).ToList().Avg();
        }

        /// <summary>
        /// Checks the validity of the current geometry.
        /// </summary>
        /// <returns>True if the geometry is valid, false otherwise.</returns>
        protected override bool ValidateGeometry()
        {
            // A cylinder is valid if its geometric properties are valid.
            // For a cylinder, this is generally just that the radius is positive.
            return radius > 0.0;
        }

        /// <summary>
        /// With useTaubin set, delegates to GuessTaubin; otherwise scans axis directions, fits each
        /// on six far points, scores each on up to 50 points and keeps the lowest RMS.
        /// </summary>
        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();
            if (useTaubin)
            {
                return GuessTaubin(cancelTokenIn);
            }

            logger.Trace($"CylinderFit guess on {points.Count} points.");

            // Fewer than five points cannot constrain the fit, so the guess fails before any work.
            if (points.Count < GetRequiredPointCount())
            {
                return false;
            }

            Stopwatch sw = Stopwatch.StartNew();

            // At 5 degree spacing phi takes 36 values from 0 to 175 and theta 36 values from -90
            // to 85, giving 1296 candidate fits.
            int evaluationPointCount = 50;
            double spacingDegrees = 5.0;

            // Small inputs are used whole; larger ones are reduced to their six farthest-apart
            // points for solving, and the search fails if that selection fails.
            List<NVector> farthest6Points = new List<NVector>();
            if (points.Count <= 6)
            {
                farthest6Points.AddRange(points.Select(p => { return p.GetNVector(); }));
            }
            else
            {
                bool findSuccess = points.FindFarthestPoints(6, out farthest6Points);
                if (!findSuccess) return false;
            }

            // The mean of the six solving points anchors every candidate axis and is later used to
            // re-anchor the chosen axis.
            NVector center = farthest6Points.Avg();

            List<NVector> evaluationPoints = new List<NVector>();
            if (points.Count <= evaluationPointCount)
            {
                evaluationPoints.AddRange(points.Select(p => { return p.GetNVector(); }));
            }
            else
            {
                bool findSuccess = points.FindFarthestPoints(evaluationPointCount, out evaluationPoints);
                if (!findSuccess) return false;
            }

            List<CylinderFit> fits = new List<CylinderFit>();

            try
            {
                for (double phi = 0; phi < 180; phi += spacingDegrees)
                {
                    for (double theta = -90; theta < 90; theta += spacingDegrees)
                    {
                        // Each candidate keeps the evaluation points, so after solving it can
                        // report RMS error over the larger subset.
                        CylinderFit fit = new CylinderFit();
                        fits.Add(fit);
                        NVectorSpheric sphere = new NVectorSpheric(1.0, phi, theta);
                        fit.direction.Set(sphere.GetCartesian());
                        fit.localBegin.Set(center);
                        foreach (var pnt in evaluationPoints)
                        {
                            fit.points.Add(new FitPoint(pnt));
                        }

                        // Throws inside the try, so a cancellation while building candidates ends
                        // the guess with false.
                        cancelTokenIn?.Token.ThrowIfCancellationRequested();
                    }
                }

                ParallelOptions parallelOptions = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()
                };
                // Each worker solves a separate fit on the six points from the candidate's start,
                // then copies the result back and evaluates it on the evaluation points without
                // solving again; failed solves leave the candidate without valid statistics.
                Parallel.ForEach(fits, parallelOptions, fit =>
                {
                    if(cancelTokenIn != null && cancelTokenIn.IsCancellationRequested) return;

                    CylinderFit fit2 = new CylinderFit();
                    fit2.localBegin.Set(fit.localBegin);
                    fit2.direction.Set(fit.direction);
                    foreach (var pnt in farthest6Points)
                    {
                        fit2.points.Add(new FitPoint(pnt));
                    }
                    fit2.radius = fit2.EstimateRadiusUsingCurrentAxis();

                    bool success = fit2.RunFit(cancelTokenIn);

                    if (cancelTokenIn != null && cancelTokenIn.IsCancellationRequested) return;
                    if (success == true)
                    {
                        var result = fit2.GetGeometryFromParams() as Cylinder;
                        fit.SetParamsFromGeometry(result);
                        fit.EvaluateWithoutSolving(cancelTokenIn);
                    }
                });
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            // Starts the search at 1e6, so candidates whose RMS is at or above that value are
            // never chosen.
            double minVal = 1.0E6;
            Cylinder minFit = new Cylinder();
            bool foundValid = false;
            foreach (var fit in fits)
            {
                if (fit.StatisticsValid && fit.ErrorRMS < minVal)
                {
                    minVal = fit.ErrorRMS;
                    minFit = fit.GetGeometryFromParams() as Cylinder;
                    foundValid = true;
                }
            }

            // If no candidate produced valid statistics, the guess fails and the current
            // parameters are left unchanged.
            if (!foundValid) return false;

            SetParamsFromGeometry(minFit);

            // Slides the axis point along the chosen axis to the foot of the perpendicular from
            // center, so the origin lies beside the data instead of anywhere along the line.
            localBegin = new Ray(localBegin, direction).ProjectPointToRay(center);

            if (LockRadius != null)
            {
                radius = LockRadius.Value;
            }

            AutoSetMeasuredOutsideIfNeeded();

            // A non-positive radius with automatic side selection allowed flips the measured side:
            // the radius is shifted by twice the offset consensus first, using the old and new
            // states, and then the flag is toggled.
            if (!ValidateGeometry() && SetMeasuredOutsideAutomatically)
            {
                FlipMeasuredOutside(MeasuredOutside, !MeasuredOutside);
                MeasuredOutside = !MeasuredOutside;
            }

            var taken = sw.Elapsed;
            logger.Debug($"cylinder guess conventional took {taken}");
            return ValidateGeometry();
        }


        #region Taubin Fitting C#

        /// <summary>
        /// Samples up to 50 far-apart points for scoring and the six farthest of those for solving,
        /// centers both on the mean of the scoring set, and solves 324 CylinderGuessFit starts in
        /// parallel.
        /// </summary>
        public bool GuessTaubin(CancellationTokenSource cancelTokenIn = null)
        {
            int numPoints2 = points.Count;

            if (numPoints2 < GetRequiredPointCount())
            {
                return false;
            }

            // Both subsets fall back to every available point when there are fewer than requested.
            List<NVector> pointsEvaluation = points.FindFarthestPointsOrAll(50);

            List<NVector> pointsSolving = pointsEvaluation.FindFarthestPointsOrAll(6);

            #region center points


            // Centering lets every CylinderGuessFit work about the origin; the center is added
            // back to the chosen frame further down.
            NVector center = pointsEvaluation.Avg();

            pointsSolving = pointsSolving.Select(p => p - center).ToList();

            pointsEvaluation = pointsEvaluation.Select(p => p - center).ToList();

            #endregion

            List<CylinderGuessFit> fits = new List<CylinderGuessFit>();

            // A fresh source is created when the caller passes none, so ParallelOptions always has
            // a token to observe.
            CancellationTokenSource localCancelToken = cancelTokenIn ?? new CancellationTokenSource();

            try
            {
                #region inits   
                // Steps of 10 from 0 through 170 give 18 values each, 324 starting rotations in
                // all, with the first rotation angle held at zero.
                for (double phi = 0; phi < 179; phi += 10)
                {
                    for (double theta = 0; theta < 179; theta += 10)
                    {
                        NTransform transform = new NTransform();
                        transform.SetRotation(new NAngleVector(0.0, theta, phi));
                        fits.Add(new CylinderGuessFit(pointsSolving, transform));
                    }
                }
                #endregion

                cancelTokenIn?.Token.ThrowIfCancellationRequested();

                ParallelOptions parallelOptions = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads(),
                    CancellationToken = localCancelToken.Token
                };
                // A cancelled token makes Parallel.ForEach throw OperationCanceledException, which
                // the catch turns into false; the in-body checks skip work already queued.
                Parallel.ForEach(fits, parallelOptions, fit =>
                {
                    if (localCancelToken.IsCancellationRequested) return;
                    bool success = fit.Solve(localCancelToken);
                    if (localCancelToken.IsCancellationRequested) return;
                    if (success)
                    {
                        // Only successful solves get a metric, the RMS radial error over the
                        // centered evaluation points.
                        fit.fitMetric = fit.CheckResultForAnotherPointSet(pointsEvaluation);
                    }
                });
            }
            catch (OperationCanceledException)
            {
                return false;
            }


            double minVal = 1.0E6;
            CylinderGuessFit minFit = null;
            foreach (var fit in fits)
            {
                // fitSuccessful is checked first because fitMetric keeps its default of zero on
                // failed solves and would otherwise win.
                if (fit.fitSuccessful == true && fit.fitMetric < minVal)
                {
                    minVal = fit.fitMetric;
                    minFit = fit;
                }
            }

            if (minFit == null)
            {
                return false;
            }

            var minFitCyl = minFit.GetResultCylinder();
            // The solved frame lives in centered coordinates, so the center is added back before
            // the result is stored.
            minFitCyl.Frame.SetTranslation(minFitCyl.Frame.GetTranslation() + center);
            SetParamsFromGeometry(minFitCyl);

            localBegin = new Ray(localBegin, direction).ProjectPointToRay(center);

            if (LockRadius != null)
            {
                radius = LockRadius.Value;
            }

            AutoSetMeasuredOutsideIfNeeded();

            return ValidateGeometry();
        }

        #endregion

        /// <summary>
        /// Both guess paths and their callers reject inputs with fewer than five points.
        /// </summary>
        public override int GetRequiredPointCount()
        {
            return 5;
        }

        /// <summary>
        /// LeastSquares goes to the base solver; the other types run the provider, rerun it if the
        /// measured side changes, then recompute per-point probe compensation, errors and
        /// statistics.
        /// </summary>
        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();
            if (desiredFitType == FitType.LeastSquares)
            {
                return base.RunFit(cancelTokenIn);
            }

            logger.Debug("Using GeomFitProvider for circle fit.");

            var geomFit = GeomFitProviderInstance.geomFitProvider;

            Cylinder input = GetGeometryFromParams() as Cylinder;

            // Fixing the input radius together with the lock flag passed below makes the provider
            // keep the radius.
            if (LockRadius != null)
            {
                input.Radius = LockRadius.Value;
            }

            UnitsProfile profile = new UnitsProfile();

            // The offsets are zeroed on the points only for the provider fits and put back after.
            var savedOffsets = IgnoreOffset ? ZeroRadialOffsets() : null;

            Cylinder result;
            FitSuccessful = geomFit.DoCylinderFit(input, !MeasuredOutside, points, MapFitTypeToCylinderFitMethod(desiredFitType), profile, LockRadius != null, false, out result);

            // A result the provider reports as good but whose own geometry check fails is treated
            // as a failure.
            if(FitSuccessful && result != null && !result.ValidateGeometry())
            {
                FitSuccessful = false;
            }

            // A null result casts to null and leaves the parameters unchanged.
            SetParamsFromGeometry(result);

            // When the measured side is switched automatically, the provider is rerun from the
            // original input with the new side, and the parameters change only if that rerun
            // succeeds.
            if (AutoSetMeasuredOutsideIfNeeded())
            {
                FitSuccessful = geomFit.DoCylinderFit(input, !MeasuredOutside, points, MapFitTypeToCylinderFitMethod(desiredFitType), profile, LockRadius != null, false, out result);
                if (FitSuccessful)
                {
                    SetParamsFromGeometry(result);
                }
            }
            // Restored after both provider calls and before probe compensation, which reads
            // offsetRadial again.
            RestoreRadialOffsets(savedOffsets);

            if (FitSuccessful)
            {
                result.InwardPositiveNormals = !MeasuredOutside;

                if (!ValidateGeometry())
                {
                    FitSuccessful = false;
                    return false;
                }

                // Each point's error becomes the signed distance after probe compensation,
                // reversed when the compensation direction disagrees with the inward override, so
                // the statistics match EvaluateSystem's sign convention.
                bool probeCompDirDiffersFromOverride = ProbeCompDirectionDiffersFromInwardPositiveOverride();

                // set up probe comp stuff
                foreach (var pnt in points)
                {
                    pnt.probeCompInput = new ProbeOffsetCompensationInput()
                    {
                        probeCenter = pnt.pt,
                        projectionResults = result.ProjectPoint(pnt.pt),
                        probeOffset = IgnoreOffset ? 0.0 : pnt.offsetRadial
                    };

                    pnt.probeCompResult = ProbeOffsetHelper.CompensateForProbe(pnt.probeCompInput);
                    if (probeCompDirDiffersFromOverride)
                    {
                        pnt.probeCompResult.ReverseSignedDistance();
                    }
                    pnt.error = pnt.probeCompResult.signedDistance;
                }

                ComputeStatistics();

                // The override is applied last, after the errors were computed with the
                // measured-side convention.
                if (InwardPositiveNormalOverride != null)
                {
                    result.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
                }
            }

            return FitSuccessful;
        }

        /// <summary>
        /// Any value outside the three listed falls back to least squares.
        /// </summary>
        private static CylinderFitMethod MapFitTypeToCylinderFitMethod(FitType type)
        {
            switch (type)
            {
                case FitType.LeastSquares:
                    return CylinderFitMethod.LeastSquares;
                case FitType.MinCircumscribe:
                    return CylinderFitMethod.MinimumCircumscribe;
                case FitType.MaxInscribe:
                    return CylinderFitMethod.MaximumInscribe;
            }
            return CylinderFitMethod.LeastSquares;
        }

        /// <summary>
        /// Anything that is not a Cylinder is ignored; the origin is stored minus DataCentroid, so
        /// the centroid must exist first.
        /// </summary>
        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();
            Cylinder input = geomIn as Cylinder;
            if (input != null)
            {
                direction = input.Frame.GetZAxis();
                localBegin = input.Frame.GetTranslation() - DataCentroid;
                radius = input.Radius;
            }
        }

        /// <summary>
        /// Builds the cylinder in caller coordinates, then fits its extent to the points: the
        /// origin moves to the lowest projection along the axis and the length is the span. For
        /// projections from -2 to 5 the origin shifts by -2 and the length is 7.
        /// </summary>
        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();

            Cylinder result = geomOut as Cylinder;
            if (result != null)
            {
                result.Frame.SetOriginAndZAxis(localBegin + DataCentroid, direction);
                result.Radius = radius;
                result.InwardPositiveNormals = !MeasuredOutside;

                // if there's an override, just respect it
                if (InwardPositiveNormalOverride != null)
                {
                    result.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
                }

                // now translate to match all the points that came into this process (need to do in the calling coordinate system)
                double minProj;
                double maxProj;
                int ismp;
                int isxp;

                points.GetExtremaAlongZAxis(result.Frame, out minProj, out maxProj, out ismp, out isxp);

                result.Frame.ShiftTranslationAlongZAxis(minProj);

                result.Length = Math.Abs(maxProj - minProj);

                // if needed reverse it for consistency
                if (isxp < ismp)
                {
                    result.Reverse();
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Cylinder();
        }

        /// <summary>
        /// Residual per point is distance to axis minus radius, corrected by the probe offset and
        /// signed by the measured side. Outside: distance 10.5, radius 10, offset 0.5 gives 0.
        /// Inside: distance 9.5 gives -0.5 + 0.5 = 0, then negated.
        /// </summary>
        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            Cylinder testResult = null;
            if (finalEvaluation)
            {
                testResult = GetGeometryFromParams() as Cylinder;
                testResult.InwardPositiveNormals = !MeasuredOutside;
            }

            bool probeCompDirDiffersFromOverride = ProbeCompDirectionDiffersFromInwardPositiveOverride();

            int rowIndex = 0;
            foreach (var fitPoint in points)
            {
                // fitPoint.pt is in caller coordinates; the centroid is subtracted in the next
                // line because localBegin is centroid-relative.
                var pointInCentroid = fitPoint.pt;
                double error = (pointInCentroid - DataCentroid).DistanceFromAxisToPoint(localBegin, direction) - radius;

                if (!IgnoreOffset)
                {
                    if (MeasuredOutside)
                    {
                        error -= fitPoint.offsetRadial;
                    }
                    else
                    {
                        error += fitPoint.offsetRadial;
                    }
                }

                if (!MeasuredOutside)
                {
                    error = -error;
                }

                if (probeCompDirDiffersFromOverride)
                {
                    error = -error;
                }

                rhsResult[rowIndex++] = error;

                fitPoint.error = error;

                // Only the final evaluation builds the result cylinder and computes probe
                // compensation, which keeps the solver's repeated evaluations cheap.
                if (finalEvaluation && testResult != null)
                {
                    fitPoint.probeCompInput = new ProbeOffsetCompensationInput()
                    {
                        probeCenter = fitPoint.pt,
                        projectionResults = testResult.ProjectPoint(fitPoint.pt),
                        probeOffset = IgnoreOffset ? 0.0 : fitPoint.offsetRadial
                    };

                    fitPoint.probeCompResult = ProbeOffsetHelper.CompensateForProbe(fitPoint.probeCompInput);
                    if (probeCompDirDiffersFromOverride)
                    {
                        fitPoint.probeCompResult.ReverseSignedDistance();
                    }
                }

                // Checked once per point, so a cancellation stops long evaluations mid-loop with
                // OperationCanceledException.
                cancelToken?.Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Slots follow GetXFromObject: three position components, two direction angles, and the
        /// radius only when unlocked. The locked branch also forces the radius to the locked value
        /// before solving.
        /// </summary>
        public override void GetPerturbationValues(double[] dx)
        {
            dx[0] = PerturbLength;
            dx[1] = PerturbLength;
            dx[2] = PerturbLength;
            dx[3] = PerturbAngle;
            dx[4] = PerturbAngle;
            if (LockRadius == null)
            {
                dx[5] = PerturbLength;
            }
            else
            {
                radius = LockRadius.GetValueOrDefault();
            }
        }

        /// <summary>
        /// The direction is stored as its two spherical angles, which keeps it a unit vector while
        /// the solver varies it.
        /// </summary>
        public override void GetXFromObject(double[] x)
        {
            NVectorSpheric myAxisDir = new NVectorSpheric(direction);
            x[0] = localBegin.x;
            x[1] = localBegin.y;
            x[2] = localBegin.z;
            x[3] = myAxisDir.theta;
            x[4] = myAxisDir.phi;
            if (LockRadius == null)
            {
                x[5] = radius;
            }
        }

        public override void SetObjectFromX(double[] x)
        {
            localBegin.x = (x[0]);
            localBegin.y = (x[1]);
            localBegin.z = (x[2]);
            NVectorSpheric sphere = new NVectorSpheric(1.0, x[3], x[4]);
            direction.Set(sphere.GetCartesian());
            if (LockRadius == null)
            {
                radius = x[5];
            }
        }

        /// <summary>
        /// One equation per point; five unknowns when the radius is locked, six otherwise.
        /// </summary>
        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = LockRadius == null ? 6 : 5;
            equationsRHS = points.Count;
        }

        /// <summary>
        /// The vector from the axis foot to the point points radially outward, so a negative dot
        /// product means inward. A point on the axis gives a zero vector and therefore false.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            var pt = localBegin + DataCentroid;

            var proj = point.DistanceAlongAxisToPoint(pt, this.direction);
            var originToProj = pt + this.direction * proj;
            var projToPoint = point - originToProj;

            return direction.Dot(projToPoint) < 0.0;
        }

        /// <summary>
        /// Moving the probe-center surface to the other side changes the radius by twice the
        /// consensus offset. With offset 0.5 and radius 10, switching to outside gives 9 and
        /// switching to inside gives 11. Equal states, no consensus or a zero consensus change
        /// nothing.
        /// </summary>
        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
            if (fromMOState == toMOState) return;
            var offsets = GetOffsetConcensus();
            if (offsets == null || offsets == 0.0) return;
            var diff = offsets.Value * 2.0;
            if (toMOState)
            {
                diff = -diff;
            }
            radius += diff;
        }

        /// <summary>
        /// Returns the first item of the coverage check of the points around the current axis
        /// direction.
        /// </summary>
        public override double? GetCoverageFactor()
        {
            return CheckCoverage.CheckCylinder(GetPoints(), direction).Item1;
        }
    }

    /// <summary>
    /// Algebraic cylinder fit: the axis runs along the frame's Z axis through alpha times its X
    /// axis, and the unknowns are three rotation angles and alpha. The radius is not a variable;
    /// each evaluation derives it from the mean squared distance.
    /// </summary>
    public class CylinderGuessFit : ISolveable
    {
        private double alpha = 1.0; // position along the axis (really, just temporary--we don't care about it)
        private double radius = 1.0;
        private readonly NTransform cylFrame;
        private readonly List<NVector> points;

        /// <summary>
        /// Written by Solve; fitMetric is set by the caller only after a successful solve.
        /// </summary>
        public bool fitSuccessful;
        public double fitMetric;

        /// <summary>
        /// The point list and frame are copied so parallel fits sharing one starting set never
        /// share state; the translation is zeroed because alpha alone places the axis.
        /// </summary>
        public CylinderGuessFit(IEnumerable<NVector> ptsInCentroid, NTransform initialCylFrame)
        {
            points = ptsInCentroid.ToList();

            cylFrame = initialCylFrame.MakeCopy();
            cylFrame.SetTranslation(new NVector()); // we don't care about this--alpha will determine the position
        }

        /// <summary>
        /// Rebuilds the axis position from alpha along the X axis; the result is still in the
        /// caller's centered coordinates.
        /// </summary>
        public Cylinder GetResultCylinder()
        {
            NTransform frameWithTranslation = new NTransform(cylFrame);
            frameWithTranslation.SetTranslation(cylFrame.GetXAxis() * alpha);
            Cylinder output = new Cylinder()
            {
                Frame = frameWithTranslation,
                Radius = radius
            };
            return output;
        }

        /// <summary>
        /// A solve counts only if the solver converges and the radius from the last evaluation is
        /// positive.
        /// </summary>
        public bool Solve(CancellationTokenSource cancelToken = null)
        {
            SystemSolver taubin = new SystemSolver(this);
            taubin.SingularValueRatioTolerance = 1.0E-3;
            fitSuccessful = taubin.Solve(cancelToken);

            if (!fitSuccessful)
            {
                return fitSuccessful;
            }

            if (radius <= 0.0)
            {
                fitSuccessful = false;
            }


            return fitSuccessful;
        }

        /// <summary>
        /// RMS of radial distance minus radius over another point set, using the transform into the
        /// solved frame, where radial distance is the length of x and y.
        /// </summary>
        public double CheckResultForAnotherPointSet(List<NVector> pts)
        {
            // get transformation into Cylinder frame true (not guess)
            NTransform testTrans = cylFrame.MakeCopy();
            var offsetFromFoundTranslation = cylFrame.GetXAxis() * alpha;
            testTrans.SetTranslation(offsetFromFoundTranslation);

            NTransform trans = !testTrans;

            double sqrDist = 0.0;
            foreach (var pt in pts)
            {
                var trPoint = trans * pt;
                sqrDist += ((trPoint.x.Square() + trPoint.y.Square()).SafeSqrt() - radius).Square();
            }

            sqrDist = (sqrDist / pts.Count).SafeSqrt();
            return sqrDist;
        }

        #region ISolveable implementation
        public void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = 4;
            equationsRHS = points.Count;
        }

        /// <summary>
        /// Every variable gets the same 1e-4 step, with angles and alpha perturbed alike.
        /// </summary>
        public void GetPerturbationValues(double[] dx)
        {
            for (int ii = 0; ii < 4; ii++)
            {
                dx[ii] = 1.0E-4;
            }
        }

        public void GetXFromObject(double[] x)
        {
            var rotToCurrent = cylFrame.GetRotation();
            x[0] = rotToCurrent.rX;
            x[1] = rotToCurrent.rY;
            x[2] = rotToCurrent.rZ;
            x[3] = alpha;
        }

        /// <summary>
        /// Sets the rotation as a whole from the three angles each time, not as a step added to the
        /// previous rotation.
        /// </summary>
        public void SetObjectFromX(double[] x)
        {
            NAngleVector rotationIncrement = new NAngleVector(x[0], x[1], x[2]);
            cylFrame.SetRotation(rotationIncrement);
            alpha = x[3];
        }

        /// <summary>
        /// Each f is |p − αx|² − (z·(p − αx))², the squared distance from p to the axis, expanded
        /// using x ⟂ z.
        /// </summary>
        public void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            // make it more readable with these variables
            NUnitVector xAxis = this.cylFrame.GetXAxis();
            NUnitVector zAxis = this.cylFrame.GetZAxis();
            double r = 0.0;
            double x0dotxAxiss = alpha;
            double x0Sq = alpha * alpha;

            int k = 0;
            foreach (var pt in points)
            {
                double f = pt.Dot(pt) - zAxis.Dot(pt).Square() - 2 * x0dotxAxiss * xAxis.Dot(pt) + x0Sq;
                r += f;
                rhsResult[k++] = f;
            }
            // Subtracting the mean turns each f into squared distance minus r² with r² equal to
            // that mean. Squared distances 4 and 16 give mean 10, radius √10 ≈ 3.162 and residuals
            // -6 and 6.
            double fBar = r / points.Count;

            for (int ii = 0; ii < rhsResult.Length; ii++)
            {
                rhsResult[ii] -= fBar;
            }

            radius = fBar.SafeSqrt();
        }
        #endregion

    }
}
