using GARSALIA.Logging;
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Optimization;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// This is an abstract class, must be used as a base class for all specific geometric fit classes.
    /// This has an implementation of ISolveable, for optimization solving. 
    /// </summary>
    public abstract class GeometryFit : ISolveable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GeometryFit");

        /// <summary>
        /// Robustness factor from the Levenberg-Marquadt algorithm (indicates how well conditioned this fitting problem was)
        /// The robustness factor is taken from the solver after a successful solve.  If a fit is reporting crappy results
        /// then the solver has probably reported a crappy robustness <see cref="RobustnessFactor"/>.
        /// <para />
        /// A good value for the solver here should be something on the order of 1e-8 or better.
        /// </summary>
        public double RobustnessFactor { get; private set; } = 1.0;

        /// <summary>
        /// false if automatic detection of measured outside vs measured inside should be disabled and the user set manually
        /// </summary>
        public bool SetMeasuredOutsideAutomatically { get; set; }

        /// <summary>
        /// generic solver tolerance.  In general there are two tolerances that matter distance and angle.  These needs
        /// to be evaluated on a per fit type basis.
        /// <para />
        /// using a tolerance of 1e-6 can cause some problems (like ellipses in a circle fit)
        /// particularly if you are using different units then the default provided by CalibrationSupport
        /// inches are at relatively small values compared to metric
        /// </summary>
        public Double SolverTolerance { get; set; } = 1e-7;

        /// <summary>
        /// the maximum number of iterations to use for solving the system.  In most cases you 
        /// shouldn't need this many iterations (5,000).  In general, the solver runs until it finds
        /// a solution.  The most likely reason that this maximum number of iterations would be reached 
        /// is that the solution that was found during the iterations is not appropriate.
        /// </summary>
        public int SolverMaxIterations { get; set; } = 5000;

        /// <summary>
        /// Checking if solution is near singularity
        /// Computed as ratio of solution Singular Value .
        /// </summary>
        public double SolverSingularValueRatioTolerance { get; set; } = 1e-6;


        /// <summary>
        /// Variable Stagnation Multiplier - used to indicate numepirical numbering problems
        /// With Imperial units for Cal Fixture, the range of values can be large.  By setting
        /// this value to 1e-3, this will cause the Von Mises criterion to be set to 1e-4 instead of 1e-7.
        /// If your data seems fine, but the fit still thinks it has converged early
        /// try changing this value first.
        /// </summary>
        public double SolverVariableStagnationMultiplier { get; set; } = 1e-3;

        #region Construction
        public GeometryFit()
        {
            PerturbLength = 0.0001;
            PerturbAngle = 0.0001;
            FitSuccessful = false;
            MeasuredOutside = true;
            IgnoreOffset = false;
            StatisticsValid = false;
            SetMeasuredOutsideAutomatically = true;
        }
        #endregion

        #region Public Methods/Properties


        /// <summary>
        /// perturbation values - these are factors that are used in computing numerical derivatives
        /// default size values should be sufficient as is for most cases
        /// dx = PerturbLength * someLengthValue
        /// </summary>
        public double PerturbLength { get; set; }
        public double PerturbAngle { get; set; }


        /// <summary>
        /// Standard Deviation of the fit (e.g. offset of points to fit)
        /// </summary>
        public double ErrorRMS { get; private set; }


        /// <summary>
        /// Average of the absolute value of fit errors
        /// </summary>
        public double ErrorAvg { get; private set; }


        /// <summary>
        /// Maximum distance of any point to the fit surface
        /// </summary>
        public double ErrorMax { get; private set; }

        /// <summary>
        /// List of fitted points that represent the gemoetry surface
        /// </summary>
        public List<FitPoint> points = new List<FitPoint>();

        /// <summary>Zeroes every point's radial offset for IgnoreOffset and returns the values it replaced, for RestoreRadialOffsets.</summary>
        protected List<double> ZeroRadialOffsets()
        {
            var savedOffsets = points.ConvertAll(p => p.offsetRadial);
            foreach (FitPoint vdp in points)
            {
                vdp.offsetRadial = 0;
            }
            return savedOffsets;
        }

        /// <summary>Puts back the radial offsets saved before a fit zeroed them for IgnoreOffset; null does nothing.</summary>
        protected void RestoreRadialOffsets(List<double> savedOffsets)
        {
            if (savedOffsets == null)
            {
                return;
            }
            int i = 0;
            foreach (FitPoint vdp in points)
            {
                vdp.offsetRadial = savedOffsets[i++];
            }
        }

        /// <summary>
        /// Was the geometry fit successful?
        /// This is set by <see cref="RunFit"/>.
        /// </summary>
        public bool FitSuccessful { get; protected set; }


        /// <summary>
        /// have the statistics been evaluated properly
        /// </summary>
        public bool StatisticsValid { get; private set; }


        /// <summary>
        /// Was the measurement taken from the outside or the inside of the surface?
        /// </summary>
        public bool MeasuredOutside { get; set; }


        /// <summary>
        /// Ignore the offset values on the data points, as if they were the
        /// result of a master setting point.
        /// </summary>
        public bool IgnoreOffset { get; set; }


        /// <summary>
        /// override the automatically computed inward/outward manually
        /// <para />
        /// There are some cases where this is specifically required because the
        /// fit geometry doesn't solve quite right.  You should consider this a
        /// temporary fix.
        /// <para />
        /// The reason this is needed is that the fit solver can create vectors
        /// that are *(-1) of what the expected solution should be.  
        /// <para />
        /// For now pass the probing direction (normalized) and the inward normal (this can only be 1 or -1).
        /// If the null or 0 is passed in, then this may return null, indicating the inward/outward can't be determined.
        /// </summary>
        public bool? InwardPositiveNormalOverride { get; set; }

        /// <summary>
        /// true if the InwardPositiveNormalOverride is set and equals MeasuredOutside
        /// </summary>
        /// <returns></returns>
        protected bool ProbeCompDirectionDiffersFromInwardPositiveOverride()
        {
            var Inward_Pos_Norm_Overide = this.InwardPositiveNormalOverride;
            var measured_outside = this.MeasuredOutside;

            // The name says "differs" but the comparison is equality: true when the override has a
            // value and matches MeasuredOutside; a null override never equals a bool, so it yields
            // false.
            return (Inward_Pos_Norm_Overide == measured_outside);
        }


        /// <summary>
        /// Solver Debugging options
        /// Set to true to enable debugging
        /// Currently this will dump the LeBarge optimization matrices,
        /// the en masse contents of the system.
        /// </summary> 
        public bool EnableDebugTraces
        {
            get;
            set;
        }

        /// <summary>
        /// Get the fit errors of all points.
        /// </summary>
        public System.Collections.Generic.IEnumerable<double> GetErrors()
        {
            return points.Select(fitPoint => fitPoint.error);
        }

        /// <summary>
        /// Get the list of points
        /// </summary>
        /// <returns>the list of points used by the Geom Fit, some tests rely on list ordering staying the same after a fit</returns>
        public System.Collections.Generic.IEnumerable<NVector> GetPoints()
        {
            return points.Select(fitPoint => fitPoint.pt);
        }

        /// <summary>
        /// Get the relevant fit results
        /// </summary>
        /// <returns></returns>
        public FitResults GetFitResults()
        {
            if (FitSuccessful == false || StatisticsValid == false)
            {
                return null;
            }

            var fitResults = new FitResults()
                {
                    Rms   = ErrorRMS,
                    Avg   = ErrorAvg,
                    Max   = ErrorMax,
                    Count = points.Count
                };

            return fitResults;
        }

        /// <summary>
        /// Determines the proper geometry fit type to use when calling RunFit and GuessAndRunFit
        /// that is consistent with the nominal geometry passed in.
        /// </summary>
        /// <param name="geom"></param>
        /// <returns></returns>
        public static GeometryFit MakeProperFitType(GeometryBase geom)
        {
            if (geom is Circle)
            {
                return new CircleFit();
            }
            if (geom is Plane)
            {
                return new PlaneFit();
            }
            if (geom is Line)
            {
                return new LineFit();
            }
            if (geom is Sphere)
            {
                return new SphereFit();
            }
            if (geom is Cylinder)
            {
                return new CylinderFit();
            }
            if (geom is Slot)
            {
                return new SlotFit();
            }
            if (geom is Ellipse)
            {
                return new EllipseFit();
            }
            if (geom is Cone)
            {
                return new ConeFit();
            }
            if (geom is Torus)
            {
                return new TorusFit();
            }
            if (geom is Paraboloid)
            {
                return new ParaboloidFit();
            }

            //we couldn't determine the proper fit type
            return null;
        }

        /// <summary>
        /// Set solver parameters
        /// This is useful when you need to experiment with the initial model,
        /// but want to keep the solving consistent.
        /// <para />
        /// The fundemental concept is that you need to set the params every time,
        /// so you can't fuck up your state isolation.
        /// </summary>
        /// <param name="solver"></param>
        protected void SetSolverParameters(SystemSolver solver)
        {
            //these need to be set, not doing so invokes undefined behavior
            solver.Tolerance = SolverTolerance;
            solver.SingularValueRatioTolerance = SolverSingularValueRatioTolerance;
            solver.MaxIterations = SolverMaxIterations;
            solver.VariableStagnationMultiplier = SolverVariableStagnationMultiplier;
        }

        /// <summary>
        /// ComputeDataCentroidIfNeeded
        /// </summary>
        protected void ComputeDataCentroidIfNeeded()
        {
            // The centroid is computed once and kept, so points added or removed later do not move
            // it; reset DataCentroid to null to recompute.
            if (DataCentroid == null)
            {
                DataCentroid = GetPoints().Avg();
            }
        }

        /// <summary>
        /// The data we're fitting to can be far away from the origin of the system.
        /// As a result we shift the data near the origin to make it well conditioned
        /// for numerical calculations.
        /// </summary>
        protected NVector DataCentroid;

        /// <summary>
        /// Run the fit with the initial guess from the parameters passed in.
        /// </summary>
        /// <param name="cancelTokenIn">to cancel the fit</param>
        /// <returns>true/false if success</returns>
        public virtual bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            //determine data centroid
            ComputeDataCentroidIfNeeded();

            //set fit successful to false if we are redoing a fit
            FitSuccessful = false;

            var required_pointCount = GetRequiredPointCount();
            // The default required count is the number of solver variables, for example 3 for a
            // fit with three parameters; GetSystemSize must be overridden or this throws.
            if (points.Count < required_pointCount)
            {
                return false;
            }

            SystemSolver solver = new SystemSolver(this);

            //this is enabled in derived fit classes, by default it is false.
            solver.EnableDebugTraces = EnableDebugTraces;

            //set solver parameters
            SetSolverParameters(solver);

            // Solve returns without touching statistics on failure, so StatisticsValid may still
            // be true from an earlier fit.
            FitSuccessful = solver.Solve(cancelTokenIn);
            if (FitSuccessful == false)
            {
                return FitSuccessful;
            }
            RobustnessFactor = solver.RobustnessFactor;
            // RobustnessFactor keeps its last value, starting at 1.0, when the solve fails,
            // because the return above comes before this assignment.
            if (solver.RobustnessFactor < 1e-8)
            {
                logger.Warn(string.Format("  Solver for {0} finished with LOW robustness: {1}", GetType(), RobustnessFactor));
            }

            if (SetMeasuredOutsideAutomatically)
            {
                //we should detect if the position of the probe is inside/outside
                //that way we know whether we should be subtracting or adding diameter/radius
                var detectedMeasuredOutside = DetermineIfMeasuredOutside();


                // Only flips when detection gave a definite answer that disagrees; a null result
                // leaves MeasuredOutside as the caller set it and skips the re-solve.
                if (detectedMeasuredOutside.HasValue && detectedMeasuredOutside.Value != MeasuredOutside)
                {
                    //flip the normals and re-evaluate
                    FlipMeasuredOutside(this.MeasuredOutside, detectedMeasuredOutside.Value);

                    MeasuredOutside = detectedMeasuredOutside.Value;

                    // The solver still holds this fit as its system, so solving again starts from
                    // the current parameters with the flipped convention.
                    FitSuccessful = solver.Solve(cancelTokenIn);
                }

                //validate the geometry (i.e. is it sane?)
                if (ValidateGeometry() == false)
                {
                    logger.Warn("Trying a circle flip inside outside flip because we have invalid geometry");

                    //flip the normals and re-evaluate
                    FlipMeasuredOutside(this.MeasuredOutside, !this.MeasuredOutside);

                    // The flip is tried only once; if the geometry is still invalid after this
                    // solve, the validation below returns false.
                    this.MeasuredOutside = !this.MeasuredOutside;

                    FitSuccessful = solver.Solve(cancelTokenIn);
                }
            }

            if (FitSuccessful)
            {
                // A second validation after any flips; failure marks the fit and its
                // statistics as not valid and returns false.
                if (ValidateGeometry() == false)
                {
                    FitSuccessful = false;
                    StatisticsValid = false;
                    return false;
                }

                //compute statistics
                ComputeStatistics();
            }

            return FitSuccessful;
        }

        public async Task<bool> RunFitAsync(CancellationTokenSource cancelTokenIn = null)
        {
            // The fit runs on a thread-pool thread; the caller must not change points while it
            // runs.
            return await Task.Run(new Func<bool>(() => RunFit(cancelTokenIn)));
        }

        /// <summary>
        /// Remove outliers from the point database.
        /// 
        /// Qualification of Outliers:
        /// All points are removed that fall above sigmaLevel * standard deviation.  For example if a 2 sigma level is provided,
        /// then all points above 2 times the standard deviation of the fit/system set will be removed.
        /// </summary>
        /// <param name="sigmaLevel">standard deviation multiple to check against</param>
        /// <returns></returns>
        public int RemoveOutliers(double sigmaLevel)
        {
            int pointsRemoved = 0;

            //sanity check that we don't want to remove any
            if (sigmaLevel == 0.0)
            {
                return 0;
            }


            // Threshold is sigmaLevel times the standard deviation of the signed errors, not of
            // their absolute values. Example: errors with standard deviation 0.01 and sigmaLevel 2
            // give a threshold of 0.02, so a point with error -0.025 is removed.
            double stdDev = points.Select(pt => pt.error).ToList().StandardDeviation() * sigmaLevel;

            for (int idxPtNum = 0; idxPtNum < points.Count; idxPtNum++)
            {
                // Errors come from the last evaluation; this does not re-fit or recompute
                // statistics, so call RunFit or EvaluateWithoutSolving afterward.
                if (Math.Abs(points[idxPtNum].error) > stdDev)
                {
                    //bad error, remove in the error is more than user wants
                    points.RemoveAt(idxPtNum--);
                    pointsRemoved++;
                }
            }

            return pointsRemoved;
        }


        /// <summary>
        /// Comptutes the statistics (rms, avg, max), and the results of these statistics.
        /// </summary>
        public void ComputeStatistics()
        {
            // With no points, the statistics depend on how RMS, AvgAbs and MaxAbs handle an empty
            // list, yet StatisticsValid is still set.
            var errors = points.Select(pt => pt.error).ToList();

            ErrorRMS = errors.RMS();
            ErrorAvg = errors.AvgAbs();
            ErrorMax = errors.MaxAbs();

            StatisticsValid = true;
        }

        /// <summary>
        /// Evaluate a fit without running it.
        /// 
        /// The intent is to parameterize the fit with some given results, and then evaluate
        /// the statistical fit values (i.e. the point errors and all the associated stats).
        /// </summary>
        public bool EvaluateWithoutSolving(CancellationTokenSource cancelToken = null)
        {
            int numberOfParams, numberOfEquations;
            GetSystemSize(out numberOfParams, out numberOfEquations);

            // Residuals go into a scratch array; the per-point errors used by ComputeStatistics
            // are expected to be written by EvaluateSystem itself.
            double[] results = new double[numberOfEquations];
            try
            {
                // A cancellation returns false and leaves the earlier statistics in place.
                EvaluateSystem(results, finalEvaluation: false, cancelToken: cancelToken);
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            ComputeStatistics();

            return true;
        }


        /// <summary>
        /// Get the geometry of the fit, whether it be a plane, a circle, etc.
        /// </summary>
        /// <returns></returns>
        public GeometryBase GetGeometryFromParams()
        {
            // The out call replaces this instance, so the created geometry only matters if the
            // override reads it.
            var geom = MakeProperGeometryType();

            GetGeometryFromParams(out geom);
            
            return geom;
        }

        #endregion

        #region routines that have to be implemented by the derived class

        /// <summary>
        /// make a geometric shape of the proper type
        /// for example, a plane requires Plane p = new Plane()
        /// </summary>
        /// <returns></returns>
        abstract public GeometryBase MakeProperGeometryType();

        /// <summary>
        /// set the class's params from a known geometric shape
        /// </summary>
        /// <param name="geomIn"></param>
        abstract public void SetParamsFromGeometry(GeometryBase geomIn);

        /// <summary>
        /// get the geometry from the class
        /// </summary>
        /// <param name="geomOut"></param>
        abstract public void GetGeometryFromParams(out GeometryBase geomOut);

        /// <summary>
        /// Run the fit guessing method.  This will run the initial guess function from any subclass. 
        /// Most fit issues with Louthy Barge drop dead at this stage.  Playing with the guess parameters is important.
        /// <para />
        /// For example for the circle fit type, the radius needs to be as close to 0.1 or so as possible, probably good
        /// fit guesses will also never consist of 0, and instead be 10e-10.  The reason is that a 0 is a singularity,
        /// and as a result the derivative changes to 0 somewhere. This causes a disintegration in divisor (i.e. we have a divisor of 0).
        /// </summary>
        /// <returns></returns>
        public virtual bool GuessAndRunFit(CancellationTokenSource cancelTokenIn = null)
        {
            // The base Guess returns false, so a derived class must override Guess or this never
            // fits.
            if (Guess(cancelTokenIn) == false)
            {
                return false;
            }

            return RunFit(cancelTokenIn);
        }

        public virtual Double? GetCoverageFactor()
        {
            return null;
        }

        /// <summary>
        /// Run the guessing initial guess function from derived classes
        /// 
        /// The point of the whole guessing game is that solving from a good inital 
        /// guess will provide the solver the best possible results.  Sometimes this
        /// is necessary to move to a point if the error surface has local minimums
        /// that will cause bad results.
        /// </summary>
        /// <param name="cancelTokenIn"></param>
        /// <returns></returns>
        public virtual bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            return false;
        }

        public async Task<bool> GuessAsync(CancellationTokenSource cancelTokenIn = null)
        {
            return await Task.Run(new Func<bool>(() => Guess(cancelTokenIn)));
        }


        /// <summary>
        /// Get the required number of points, this is a sanity check as well since if this is 
        /// a valid number (>0) we can run the geometry fit, default functions return the number
        /// of variables for the solver system.
        /// </summary>
        /// <returns></returns>
        public virtual int GetRequiredPointCount()
        {
            int numberOfVariables, numberOfEquations;
            GetSystemSize(out numberOfVariables, out numberOfEquations);

            return numberOfVariables;
        }

        /// <summary>
        /// Automatically detect if the geometry is measured from the inside, this will fail if there are no probing directions!
        /// </summary>
        /// <returns>true if we needded to correct anything</returns>
        public bool AutoSetMeasuredOutsideIfNeeded()
        {
            if (SetMeasuredOutsideAutomatically == false)
            {
                return false;
            }

            //we should detect if the position of the probe is inside/outside
            //that way we know whether we should be subtracting or adding diameter/radius
            var detectedMeasuredOutside = DetermineIfMeasuredOutside();

            if (detectedMeasuredOutside.HasValue && detectedMeasuredOutside.Value != MeasuredOutside)
            {
                //flip the normals and re-evaluate
                FlipMeasuredOutside(this.MeasuredOutside, detectedMeasuredOutside.Value);

                MeasuredOutside = detectedMeasuredOutside.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 
        /// Automatically detect if the points measured were from the inside or the outside of the Geometric fit
        /// 
        /// For example, a plane measured from the inside of a cylinder really should be a -1, i.e. the radius is subtricted
        /// from the location of the measured point.
        /// </summary>
        /// <returns></returns>
        public bool? DetermineIfMeasuredOutside()
        {
            //sanity check
            if (points.Count < GetRequiredPointCount())
            {
                return null;
            }

            var origin = new NVector();
            var zAxis = new NUnitVector(0, 0, 1);

            // A probe with the origin and the Z axis checks whether the derived class supports the
            // test at all; the base returns null, which ends detection.
            var initialResult = this.IsDirectionInward(origin, zAxis);
            if (initialResult == null)
            {
                return null;
            }

            //the number of points that we decided were inward and need to be added
            var innerPointCount = 0;
            var pointsCount = 0;

            foreach (var point in points)
            {
                if(point.probingDir != null)
                {
                    var innerResult = this.IsDirectionInward(point.pt, point.probingDir);
                    if (innerResult != null)
                    {
                        if (innerResult == true)
                        {
                            innerPointCount++;
                        }

                        pointsCount++;
                    }
                }
            }

            //more than 60% of the probing directions must point inward to assume measured outside
            bool? outPointCount = innerPointCount > (pointsCount * 0.6);

            //of course none of this works if we don't know which way the normal is facing
            if (pointsCount < 1)
            {
                outPointCount = null;
            }


            //fall back to the approach direction of the first point
            var firstPoint = points.First();

            bool? approachIsInward = null;

            if (firstPoint.approachDir != null)
            {
                approachIsInward = this.IsDirectionInward(firstPoint.pt, firstPoint.approachDir);
            }

            // Agreement, including both null, returns that value directly.
            if (outPointCount == approachIsInward)
            {
                return outPointCount;
            }

            // On disagreement the probing-direction vote wins over the first point's approach
            // direction.
            if (outPointCount != null)
            {
                return outPointCount;
            }
            else if (approachIsInward != null)
            {
                return approachIsInward;
            }

            //we couldn't figure it out
            return null;
        }



        /// <summary>
        ///  Determine if the probing direction/normal vector should be inward or outward based on the
        /// curvature of the surface.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        virtual public bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            return null;
        }

        /// <summary>
        /// The base does nothing; fits whose parameters depend on inside/outside must override this
        /// to keep the solved state consistent.
        /// </summary>
        public virtual void FlipMeasuredOutside(Boolean fromMOState, Boolean toMOState)
        {
        }

        /// <summary>
        /// Virtual function to add extra validation to a fit.
        /// Basically the idea is to run the fit forward then evaluate the boundries e.g. is this circle within this plane.
        /// </summary>
        /// <returns></returns>
        virtual protected Boolean ValidateGeometry()
        {
            return true;
        }

        /// <summary>
        /// Get the offset concensus between all the point values.
        /// If the offsets are all the same, return the offset.
        /// If the offsets differ, we have an issue.
        /// </summary>
        /// <returns>The concensus offset value or null if no concensus is found.</returns>
        protected Double? GetOffsetConcensus()
        {
            // Exact equality is used, so offsets differing by rounding count as no consensus; an
            // empty point list also gives null.
            var offsets = this.points.Select(fitPoint => fitPoint.offset).Distinct().ToList();
            if (offsets.Count != 1)
            {
                return null;
            }

            // Null offsets are possible, so a single shared null value also returns null.
            return offsets.FirstOrDefault();
        }

        protected Double? GetOffsetRadialConcensus()
        {
            var offsets = this.points.Select(fitPoint => fitPoint.offsetRadial).Distinct().ToList();
            if (offsets.Count != 1)
            {
                return null;
            }

            return offsets.FirstOrDefault();
        }
        #endregion

        #region "System Definition"

        virtual public void EvaluateSystem(double[] rhsResult,Boolean finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            throw new NotImplementedException();
        }

        virtual public void GetPerturbationValues(double[] dx)
        {
            throw new NotImplementedException();
        }


        virtual public void GetSystemSize(
            out int variablesX,
            out int equationsRHS
        )
        {
            throw new NotImplementedException();
        }

        virtual public void GetXFromObject(double[] x)
        {
            throw new NotImplementedException();
        }

        virtual public void SetObjectFromX(double[] x)
        {
            throw new NotImplementedException();
        }

        #endregion

        public static NVector ShiftToCentroid(List<FitPoint> pts)
        {
            // Points are moved in place; callers must add the returned centroid back to results to
            // return to the original coordinate system.
            var centroid = pts.Avg();

            //move pointcloud *closer* to the origin
            //in this case the points are no longer in the CS
            //of the system
            foreach (var point in pts)
            {
                //translate the points by the centroid amount
                point.pt -= centroid;
            }

            return centroid;
        }

        public List<NUnitVector> GetProbingDirections()
        {
            return this.points.Where(fitPoint => fitPoint.probingDir != null)
                              .Select(fitPoint => fitPoint.probingDir.MakeCopy()).ToList();
        }

        public NUnitVector GetAverageProbingDirection()
        {
            var normals = this.GetProbingDirections();

            if (normals.Count >= 1)
            {
                //do averaging
                return normals.Avg().ToUnitVector();
            }

            return null;
        }

        public List<NUnitVector> GetInstrumentDirections()
        {
            return this.points.Where(fitPoint => fitPoint.instrumentDir != null)
                              .Select(fitPoint => fitPoint.instrumentDir.MakeCopy()).ToList();
        }

        public NUnitVector GetAverageInstrumentDirection()
        {
            var instDirs = this.GetInstrumentDirections();

            if (instDirs.Count >= 1)
            {
                //do averaging
                return instDirs.Avg().ToUnitVector();
            }

            return null;
        }

        public NUnitVector GetFirstApproachDirection()
        {
            var fitPoint = this.points.FirstOrDefault();
            if (fitPoint == null)
            {
                return null;
            }

            var approachDir = fitPoint.approachDir;
            if (approachDir == null)
            {
                return null;
            }

            var approachCopy = approachDir.MakeCopy();

            return approachCopy;
        }

        public NUnitVector GetAverageProbingDirectionOrApproachDirection()
        {
            var probingDir = GetAverageProbingDirection();
            if (probingDir != null)
            {
                return probingDir;
            }

            return GetFirstApproachDirection();
        }

        /// <summary>
        /// Each offset is returned only when every point shares it; one mismatch makes that member
        /// null for good.
        /// </summary>
        public (double? offset, double? offsetRadial) GetUniqueOffsets()
        {
            if (points.Count < 1)
            {
                return (null, null);
            }

            if (points.Count == 1)
            {
                return (points[0].offset, points[0].offsetRadial);
            }

            double? curOffset = points[0].offset;
            double? curOffsetRadial = points[0].offsetRadial;
            for (int i = 1; i < points.Count; ++i)
            {
                var curPoint = points[i];

                // Once null, a value stays null, so later matching points cannot restore it.
                if (curOffset != null && curOffset != curPoint.offset)
                {
                    curOffset = null;
                }

                if (curOffsetRadial != null && curOffsetRadial != curPoint.offsetRadial)
                {
                    curOffsetRadial = null;
                }

                //that are no unique offsets
                if (curOffset == null && curOffsetRadial == null)
                {
                    break;
                }
            }

            return (curOffset, curOffsetRadial);
        }

    }
}
