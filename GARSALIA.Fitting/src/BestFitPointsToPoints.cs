/*
 * Fits a transform with translation, rotation and optional scale that carries measured (actual)
 * points onto their nominal positions, with optional per-axis weights. Guess builds a starting
 * transform from frames on three chosen point pairs, then RunFit passes the object to SystemSolver
 * through ISolveable. GetXFromObject supplies the enabled pose variables, SetObjectFromX writes
 * trial values back and EvaluateSystem returns residuals while storing each point's delta, which
 * GetStatistics later reduces. Variable order X, Y, Z, Rx, Ry, Rz, scale and per-point residual
 * order must match across these methods.
 */
using GARSALIA.Core;
using GARSALIA.Optimization;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace GARSALIA.Fitting
{
    /// <summary>
    /// One nominal/actual pair; a zero weight component drops that axis from the equations, and the
    /// count of non-zero components decides whether Guess may use the point.
    /// </summary>
    public class BestFitPoint
    {
        public string name;

        public NVector nominal = new NVector();
        public NVector actual = new NVector();
        public NVector weight = new NVector(1, 1, 1);

        //for FitPtToPt only
        public NVector actualXFormed = new NVector();
        /// <summary>
        /// Both are overwritten on every EvaluateSystem call: actualXFormed holds the transformed
        /// actual point and delta its offset from nominal, which GetResiduals reads.
        /// </summary>
        public NFreeVector delta = new NFreeVector();

        //Supplemental Information

        public object actualSourceEntity = null;
        public object actualPointEntity = null;
        public object nominalSourceEntity = null;



        public BestFitPoint() { }

        /// <summary>
        /// Copies points and weight with MakeCopy but shares the entity references; actualXFormed
        /// and delta start fresh instead of being copied.
        /// </summary>
        public BestFitPoint(BestFitPoint source)
        {
            nominal = source.nominal.MakeCopy();
            actual = source.actual.MakeCopy();
            weight = source.weight.MakeCopy();
            name = source.name;
            actualSourceEntity = source.actualSourceEntity;
            actualPointEntity = source.actualPointEntity;
            nominalSourceEntity = source.nominalSourceEntity;
        }

        public BestFitPoint(NVector nominal, NVector actual)
        {
            this.nominal = nominal;
            this.actual = actual;
            this.weight.Set(1, 1, 1);
        }

        public BestFitPoint(string name, NVector nominal, NVector actual)
            : this(nominal, actual)
        {
            this.name = name;
        }

        /// <summary>
        /// Replaces both points with their transformed versions; MapPointsToFrameOfReference calls
        /// this with an inverse frame.
        /// </summary>
        public void MapPoints(NTransform mapTrans)
        {
            nominal = mapTrans * nominal;
            actual = mapTrans * actual;
        }

        public override string ToString()
        {
            return $"{name}, {nominal}, {actual}";
        }
    }


    public class BestFitPointsToPoints : ISolveable
    {
        //static logging member
        //------------------
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("BestFitPointsToPoints");

        //fitting points
        public List<BestFitPoint> points = new List<BestFitPoint>();


        //Adjustment Control
        public double PerturbLength { get; set; }   //solver needs this
        public double PerturbAngle { get; set; }        //in radians

        /// <summary>
        /// Pose components the solver may adjust; Guess requires all six rigid ones to be enabled.
        /// </summary>
        public bool varyX, varyY, varyZ;
        public bool varyRx, varyRy, varyRz;

        public double PerturbScale { get; set; }
        public bool varyScale;  //scaling

        public bool IgnoreWeights { get; set; }

        /// <summary>
        /// Set only by a successful RunFit; GetStatistics and GetRobustness return null until then.
        /// </summary>
        bool isFit;
        double solverRobustnessFactor;  //from SystemSolver

        public NScalingTransform trans = new NScalingTransform();
        /// <summary>
        /// Pose cached by GetXFromObject; SetObjectFromX takes disabled components from here, so
        /// GetXFromObject must run first (internalScale otherwise starts at 0).
        /// </summary>
        NVector internalPos = new NVector();
        NAngleVector internalRot = new NAngleVector();
        double internalScale;

        public BestFitPointsToPoints()
        {
            isFit = false;
            varyX = varyY = varyZ = varyRx = varyRy = varyRz = true;
            varyScale = false;

            PerturbLength = PerturbAngle = 0.0001;
            PerturbScale = 0.0001;

            IgnoreWeights = false;
        }

        public bool GuessAndRunFit()
        {
            if (Guess() && RunFit())
                return true;
            return false;
        }

        /// <summary>
        /// Starting points are the three farthest apart among fully weighted points (all points
        /// under IgnoreWeights), or else the first ones available, with partly weighted points
        /// filling empty slots. Returns false if a rigid component is locked or fewer than three
        /// points are found.
        /// </summary>
        public bool Guess()
        {
            if (!varyX || !varyY || !varyZ || !varyRx || !varyRy || !varyRz)
                return false;

            var nom = new NTransform();
            var act = new NTransform();
            var actPts = new NVector[3];
            var nomPts = new NVector[3];



            int i = 0;
            var threePtsFound = false;

            //build a list of the good points that we want to consider
            var nomNVecs = new List<NVector>();
            var actNVecs = new List<NVector>();

            foreach (var pt in points)
            {
                // Fully weighted means at least three non-zero weight components.
                if (IgnoreWeights || pt.weight.GetNumNonZeroComponents() >= 3)
                {
                    nomNVecs.Add(new NVector(pt.nominal));
                    actNVecs.Add(new NVector(pt.actual));
                }
            }

            //try for the three farthest apart points pair first.
            var indexesFound = new int[3];
            threePtsFound = nomNVecs.Find3FarthestPoints(out indexesFound[0], out indexesFound[1], out indexesFound[2]);
            if (threePtsFound)
            {
                for (int j = 0; j < 3; j++)
                {
                    nomPts[i] = nomNVecs[indexesFound[j]];
                    actPts[i++] = actNVecs[indexesFound[j]];
                }
            }
            else       //arbitrarily pick up to the 3 that are there
            {
                for (int j = 0; j < nomNVecs.Count && i < 3; j++)
                {
                    nomPts[i] = nomNVecs[j];
                    actPts[i++] = actNVecs[j];
                }
            }


            //next fill out 3 points with whatever fun points we can find
            if (!IgnoreWeights)
            {
                // Slots still empty are filled with partly weighted points, preferring those with
                // two weighted axes over those with one. Each point is chosen at most once.
                for (int j = 0; j < points.Count && i < 3; j++)
                {
                    var pt = points[j];
                    if (pt.weight.GetNumNonZeroComponents() == 2)
                    {
                        nomPts[i] = pt.nominal;
                        actPts[i++] = pt.actual;
                    }
                }
                for (int j = 0; j < points.Count && i < 3; j++)
                {
                    var pt = points[j];
                    if (pt.weight.GetNumNonZeroComponents() == 1)
                    {
                        nomPts[i] = pt.nominal;
                        actPts[i++] = pt.actual;
                    }
                }
            }

            if (i < 3)
            {
                logger.Error("Unable to find 3 points for use in the frame creation.");
                return false;
            }

            nom.SetOrigPtXAxisPtXYPlanePt(nomPts);
            act.SetOrigPtXAxisPtXYPlanePt(actPts);

            // Combines the nominal frame with the inverse of the actual frame, giving the starting
            // transform that EvaluateSystem applies to actual points.
            var tr = nom * !act;

            trans.Set(tr);
            return true;
        }

        /// <summary>
        /// isFit is cleared first, so a failed refit also makes GetStatistics and GetRobustness
        /// return null.
        /// </summary>
        public bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            isFit = false;

            if (points.Count < 3)   //less throws off count in std devs
                return false;

            var solver = new SystemSolver(this);
            var ret = solver.Solve(cancelTokenIn);

            if (ret)
            {
                isFit = true;
                solverRobustnessFactor = solver.RobustnessFactor;
            }
            return ret;
        }

        /// <summary>
        /// Runs RunFit on a thread-pool task against this same instance, so points and settings
        /// should stay unchanged until it completes.
        /// </summary>
        public Task<bool> RunFitAsync(CancellationTokenSource cancelTokenIn = null)
        {
            return Task.Run(() => RunFit(cancelTokenIn));
        }


        /// <summary>
        /// Residuals come from the deltas stored by the last EvaluateSystem call; ignoreIsFit
        /// allows reading them after an unsuccessful fit.
        /// </summary>
        public FitResults GetStatistics(bool ignoreIsFit = false)
        {
            if (!ignoreIsFit && !isFit)
                return null;

            var resi = GetResiduals();

            var res = new FitResults()
            {
                Rms = resi.RMS(),
                Max = resi.Max(),
                Avg = resi.Avg(),
                Count = resi.Length
            };
            return res;
        }



        public double? GetRobustness()   //nullable
        {
            if (!isFit)
                return null;
            return solverRobustnessFactor;
        }

        /// <summary>
        /// EvaluateSystem scales each delta component by its weight; this multiplies by
        /// GetComponentsZeroOrOne of the weight instead before taking the length, and uses the full
        /// delta under IgnoreWeights.
        /// </summary>
        private double[] GetResiduals()
        {
            var residualList = new List<double>();

            foreach (var pt in points)
            {
                var pt1 = new NVector(pt.delta);
                if (!IgnoreWeights)
                {
                    var weightComp = pt.weight.GetComponentsZeroOrOne();
                    pt1 = pt1.MultiplyComponents(weightComp);
                }
                residualList.Add(pt1.Length());
            }
            return residualList.ToArray();
        }

        int ZeroWeightOnWorstPoint()
        {
            return -1;      //don't remove any
        }

        int GetNumberOfNonZeroWeightedPoints()
        {
            return points.Count;
        }

        /// <summary>
        /// Applies the inverse of frameOfRef to every nominal and actual point, expressing them in
        /// that frame.
        /// </summary>
        public void MapPointsToFrameOfReference(NTransform frameOfRef)
        {
            var invFrameOfRef = !frameOfRef;
            foreach (BestFitPoint pt in points)
            {
                pt.MapPoints(invFrameOfRef);
            }
        }



        #region implementation of ISolveable

        /// <summary>
        /// One variable per enabled flag, 0 to 7. Equations are three per point under
        /// IgnoreWeights, else one per non-zero weight axis; e.g. three fully weighted points plus
        /// one weighted (1, 0, 1) give 3 * 3 + 2 = 11.
        /// </summary>
        public void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = 0;
            if (varyX) variablesX++;
            if (varyY) variablesX++;
            if (varyZ) variablesX++;
            if (varyRx) variablesX++;
            if (varyRy) variablesX++;
            if (varyRz) variablesX++;
            if (varyScale) variablesX++;

            equationsRHS = 0;
            foreach (var pt in points)
            {
                if (IgnoreWeights)
                {
                    equationsRHS += 3;
                }
                else
                {
                    if (pt.weight.x != 0) equationsRHS++;
                    if (pt.weight.y != 0) equationsRHS++;
                    if (pt.weight.z != 0) equationsRHS++;
                }
            }
        }

        /// <summary>
        /// Step sizes follow the same variable order as GetXFromObject and SetObjectFromX.
        /// </summary>
        public void GetPerturbationValues(double[] dx)
        {
            var count = 0;
            if (varyX) dx[count++] = PerturbLength;
            if (varyY) dx[count++] = PerturbLength;
            if (varyZ) dx[count++] = PerturbLength;
            if (varyRx) dx[count++] = PerturbAngle;
            if (varyRy) dx[count++] = PerturbAngle;
            if (varyRz) dx[count++] = PerturbAngle;
            if (varyScale) dx[count++] = PerturbScale;
        }

        /// <summary>
        /// Splits a copy of trans into scale, translation and rotation, caches them for
        /// SetObjectFromX, and packs the enabled ones into x in order X, Y, Z, Rx, Ry, Rz, scale.
        /// </summary>
        public void GetXFromObject(double[] x)
        {
            var sTrans = new NScalingTransform(this.trans);
            internalScale = sTrans.RemoveScale();
            internalPos = sTrans.GetTranslation();
            internalRot = sTrans.GetRotation();

            var count = 0;
            if (varyX) x[count++] = internalPos.x;
            if (varyY) x[count++] = internalPos.y;
            if (varyZ) x[count++] = internalPos.z;

            if (varyRx) x[count++] = internalRot.rX;
            if (varyRy) x[count++] = internalRot.rY;
            if (varyRz) x[count++] = internalRot.rZ;

            if (varyScale) x[count++] = internalScale;
        }

        /// <summary>
        /// Reads x in the same order and rebuilds trans from translation, rotation and then scale;
        /// disabled components keep their cached values.
        /// </summary>
        public void SetObjectFromX(double[] x)
        {
            var newPos = new NVector(internalPos);
            var newRot = new NAngleVector(internalRot);

            double newScale = internalScale;

            var count = 0;
            if (varyX) newPos.x = x[count++];
            if (varyY) newPos.y = x[count++];
            if (varyZ) newPos.z = x[count++];

            if (varyRx) newRot.rX = x[count++];
            if (varyRy) newRot.rY = x[count++];
            if (varyRz) newRot.rZ = x[count++];

            if (varyScale) newScale = x[count++];

            trans.SetTranslation(newPos);
            trans.SetRotation(newRot);
            trans.InsertScale(newScale);
        }

        /// <summary>
        /// Fills rhsResult in point order with per-axis deltas, scaled by weight and skipping
        /// zero-weight axes unless IgnoreWeights, so its length matches GetSystemSize.
        /// </summary>
        public void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            var count = 0;

            foreach (var pt1 in points)
            {
                trans.Multiply(pt1.actual, pt1.actualXFormed);  //this is a special purpose version of the *
                pt1.delta = new NFreeVector(pt1.actualXFormed - pt1.nominal);

                if (IgnoreWeights)
                {
                    rhsResult[count++] = pt1.delta.x;
                    rhsResult[count++] = pt1.delta.y;
                    rhsResult[count++] = pt1.delta.z;
                }
                else
                {
                    if (pt1.weight.x != 0) rhsResult[count++] = pt1.delta.x * pt1.weight.x;
                    if (pt1.weight.y != 0) rhsResult[count++] = pt1.delta.y * pt1.weight.y;
                    if (pt1.weight.z != 0) rhsResult[count++] = pt1.delta.z * pt1.weight.z;
                }
                
                // Cancellation is checked once per point and surfaces as an
                // OperationCanceledException.
                cancelToken?.Token.ThrowIfCancellationRequested();
            }
        }

        #endregion
    }
}
