/*
 * Fits a straight 3D line to measured points by adjusting five parameters: an origin point and two
 * spherical angles for the direction. Guess builds a starting line, first by a singular value
 * decomposition of the centred points and otherwise from the two farthest points.
 * SetParamsFromGeometry stores that line as parameters relative to the data centroid. The
 * inherited solver then repeatedly calls SetObjectFromX and EvaluateSystem, which scores each
 * point by its distance from the axis. GetGeometryFromParams turns the parameters back into a
 * world-space Line trimmed to the data. With exactly two points, RunFit skips the solver and puts
 * the line through both points.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Optimization;
using System;
using System.Linq;
using System.Numerics;
using System.Threading;

namespace GARSALIA.Fitting.Geometry
{
    public class LineFit : GeometryFit
    {
        /// <summary>
        /// Stored as an offset from DataCentroid rather than in world coordinates; every read adds
        /// the centroid back, so the centroid must be computed before this field is set or used.
        /// </summary>
        private NVector localBegin = new NVector();
        private NUnitVector direction = new NUnitVector();

        public LineFit()
        {
            this.SetMeasuredOutsideAutomatically = false;
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            // Runs before the count check so that SetParamsFromGeometry, which subtracts
            // DataCentroid, always sees a computed centroid.
            this.ComputeDataCentroidIfNeeded();

            if (this.points.Count < this.GetRequiredPointCount())
            {
                return false;
            }

            // GuessUsingSVD returns null when there are two or fewer points or when no V matrix is
            // available, so the farthest-pair fallback below covers both cases.
            Line line = this.GuessUsingSVD();

            if (line == null)
            {
                if (!this.points.Find2FarthestPoints(out int extremaOne, out int extremaTwo))
                {
                    return false;
                }

                line = new Line();

                // Fallback: the line runs through the two most distant points, and its frame
                // origin is then moved to their midpoint.
                line.Set(this.points[extremaOne].GetNVector(), this.points[extremaTwo].GetNVector());
                NVector lineMid = line.GetMidPoint();
                line.Frame.SetTranslation(lineMid);
            }

            this.SetParamsFromGeometry(line);

            return true;
        }

        public override int GetRequiredPointCount()
        {
            return 2;
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            // Two points define the line exactly, and the solver would have five unknowns but only
            // two equations, so the line is set directly and statistics are computed without
            // iterating.
            if (this.points.Count == 2)
            {
                Line foundLine = new Line();
                foundLine.Set(this.points[0].GetNVector(), this.points[1].GetNVector());
                this.SetParamsFromGeometry(foundLine);
                this.FitSuccessful = true;

                this.ComputeStatistics();

                return true;
            }
            else
            {
                return base.RunFit(cancelTokenIn);
            }
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            this.ComputeDataCentroidIfNeeded();

            // Any geometry that is not a Line is ignored, and the current parameters stay
            // unchanged.
            if (geomIn is Line)
            {
                Line line = geomIn as Line;
                this.direction = line.Frame.GetZAxis();
                this.localBegin = line.Frame.GetTranslation() - this.DataCentroid;
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();

            if (geomOut is Line)
            {
                Line line = geomOut as Line;

                // Adds the centroid back to the stored origin, then trims the line's ends to the
                // extent of the points when there are at least two.
                line.Frame.SetOriginAndZAxis(this.localBegin + this.DataCentroid, this.direction);

                if (this.points.Count > 1)
                {
                    line.AdjustEndsToMatchExtrema(this.points, true);
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Line();
        }

        /// <summary>
        /// Fills one residual per point, in the same order as this.points, so rhsResult must hold
        /// at least points.Count entries (see GetSystemSize).
        /// </summary>
        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            // find rhs error function for current x.
            Line line = null;

            if (finalEvaluation)
            {
                line = new Line();
                line.Frame.SetOriginAndZAxis(this.localBegin + this.DataCentroid, this.direction);
            }

            int ctr = 0;

            foreach (FitPoint pt in this.points)
            {
                // find distance between each point and line
                double e = (pt.pt - this.DataCentroid).DistanceFromAxisToPoint(this.localBegin, this.direction);
                rhsResult[ctr++] = e;
                pt.error = e;

                // Only the final evaluation builds a world-space line and records probe
                // compensation, and it uses a probe offset of zero.
                if (finalEvaluation && line != null)
                {
                    pt.probeCompInput = new ProbeOffsetCompensationInput
                    {
                        probeCenter = pt.pt,
                        projectionResults = line.ProjectPoint(pt.pt),
                        probeOffset = 0
                    };

                    pt.probeCompResult = ProbeOffsetHelper.CompensateForProbe(pt.probeCompInput);
                }

                if (cancelToken != null)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
            }
        }

        public override void GetPerturbationValues(double[] dx)
        {
            // Step sizes follow the layout of x: lengths for the three origin coordinates, then
            // angles for theta and phi.
            dx[0] = this.PerturbLength;
            dx[1] = this.PerturbLength;
            dx[2] = this.PerturbLength;
            dx[3] = this.PerturbAngle;
            dx[4] = this.PerturbAngle;
        }

        public override void GetXFromObject(double[] x)
        {
            // The direction is held in x as the two spherical angles theta and phi, so the solver
            // never varies its length.
            NVectorSpheric spheric = new NVectorSpheric(this.direction);
            x[0] = this.localBegin.x;
            x[1] = this.localBegin.y;
            x[2] = this.localBegin.z;
            x[3] = spheric.theta;
            x[4] = spheric.phi;
        }

        public override void SetObjectFromX(double[] x)
        {
            this.localBegin.x = x[0];
            this.localBegin.y = x[1];
            this.localBegin.z = x[2];

            // Rebuilding the direction with radius 1.0 keeps it a unit vector whatever angles the
            // solver supplies.
            NVectorSpheric spheric = new NVectorSpheric(1.0, x[3], x[4]);
            this.direction.Set(spheric.GetCartesian());
        }

        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = 5;
            equationsRHS = this.points.Count;
        }

        /// <summary>
        /// Returns a line through the point average, along the singular vector with the largest
        /// singular value of the centred coordinate matrix, or null if this cannot be done.
        /// </summary>
        private Line GuessUsingSVD()
        {
            if (this.points.Count <= 2)
            {
                return null;
            }

            // One row per point holds its x, y and z minus the average, so the decomposition
            // describes spread about the centroid.
            double[,] A = new double[this.points.Count, 3];

            NVector centroid = this.points.Avg();

            for (int i = 0; i < this.points.Count; i++)
            {
                NVector vector = this.points[i].GetNVector() - centroid;

                A[i, 0] = vector.x;
                A[i, 1] = vector.y;
                A[i, 2] = vector.z;
            }

            ISingularValueDecompositionProvider svdProvider = GarsaliaOptimizationMathProviderFactoryInstance.Instance.GetSingularValueDecompositionInstance();
            svdProvider.SetAMatrixAndDecompose(A);

            double[] singVals = svdProvider.GetSingularValues();

            // Despite the variable names, this loop keeps the index of the largest singular value;
            // for example, values 5, 0.2 and 0.1 select index 0.
            double minSingVal = -1000000;
            int minSingValIndex = 0;
            for (int i = 0; i < singVals.Count(); i++)
            {
                if (singVals[i] > minSingVal)
                {
                    minSingValIndex = i;
                    minSingVal = singVals[i];
                }
            }

            double[,] Vt = svdProvider.GetVMatrix();

            if (Vt == null)
            {
                return null;
            }

            // Reads column minSingValIndex of the matrix returned by GetVMatrix as the direction
            // vector.
            NUnitVector direction = new NUnitVector(Vt[0, minSingValIndex], Vt[1, minSingValIndex], Vt[2, minSingValIndex]);
            Line line = new Line();
            line.Set(new Ray(centroid, direction));

            return line;
        }
    }
}
