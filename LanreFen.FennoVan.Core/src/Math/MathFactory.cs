/*
 * Hands out an active-set quadratic program solver and holds two small dense solvers. The
 * quadratic solver fixes equal-bounded variables and turns each finite constraint and bound into a
 * row g.x >= h. It then walks subsets of those rows, solving each as equalities with GaussSolve,
 * and keeps the cheapest result that satisfies every row. EquationSolver3x4 solves the 3x3 system
 * in SystemMatrix and b by Cramer's rule.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// Hands out the numeric solvers of the core math.
    /// </summary>
    public static class MathFactory
    {
        /// <summary>
        /// Each call returns a new solver, and the solver keeps no state between calls.
        /// </summary>
        public static IQuadraticSolver GetQuadraticProgramSolver() => new ActiveSetQuadraticSolver();
    }

    /// <summary>
    /// Solves small convex quadratic programs, min c.x + x'Qx with lower &lt;= Ax &lt;= upper and
    /// bounds on x, by trying every set of active constraints (at most one per free variable)
    /// and keeping the feasible stationary point of lowest cost. Meant for a handful of
    /// variables; variables whose two bounds are equal are fixed.
    /// </summary>
    internal sealed class ActiveSetQuadraticSolver : IQuadraticSolver
    {
        private const double Tolerance = 1e-9;

        public bool SolveQuadraticProgram(double[] linearObjective, Matrix quadraticObjective, Matrix constraints,
                                          double[] constraintLowerBounds, double[] constraintUpperBounds,
                                          double[] variableLowerBounds, double[] variableUpperBounds,
                                          out double[] optimum, out double cost)
        {
            int n = linearObjective.Length;
            double[] best = null;
            double bestCost = double.PositiveInfinity;

            var free = new List<int>();
            var x0 = new double[n];
            for (int i = 0; i < n; i++)
            {
                // Exact equality fixes a variable at its bound. It then leaves the unknowns and
                // only moves its known terms to the right-hand sides.
                if (variableLowerBounds[i] == variableUpperBounds[i]) x0[i] = variableLowerBounds[i];
                else free.Add(i);
            }

            // Inequalities g.x >= h over all variables.
            var g = new List<double[]>();
            var h = new List<double>();
            for (int r = 0; r < constraints.RowCount; r++)
            {
                var row = new double[n];
                for (int c = 0; c < n; c++) row[c] = constraints[r, c];
                // A row with both bounds finite becomes two inequalities, so an equality
                // constraint gives a row and its negation.
                AddInequality(g, h, row, constraintLowerBounds[r], constraintUpperBounds[r]);
            }
            foreach (int i in free)
            {
                var row = new double[n];
                row[i] = 1;
                AddInequality(g, h, row, variableLowerBounds[i], variableUpperBounds[i]);
            }

            // More active rows than free variables would make the system matrix singular, so the
            // search stops at f rows.
            int f = free.Count;
            var active = new List<int>();
            // Visits each subset of row indices once, in increasing order, starting with the empty
            // set, which is the unconstrained stationary point. The count grows combinatorially
            // with the number of rows.
            Search(0);
            optimum = best;
            cost = bestCost;
            // With no feasible candidate, optimum is null and cost stays positive infinity.
            return best != null;

            void Search(int start)
            {
                var x = SolveEqualityProblem(active);
                if (x != null && IsFeasible(x))
                {
                    double value = Cost(x);
                    // Ties keep the earlier subset's point, since only a strictly lower cost
                    // replaces it.
                    if (value < bestCost)
                    {
                        bestCost = value;
                        best = x;
                    }
                }
                if (active.Count == f) return;
                for (int k = start; k < g.Count; k++)
                {
                    active.Add(k);
                    Search(k + 1);
                    active.RemoveAt(active.Count - 1);
                }
            }

            // Stationary point of the objective with the given constraints held as equalities:
            // [2Q  -G'; G 0] [x; l] = [-c; h] over the free variables.
            double[] SolveEqualityProblem(List<int> act)
            {
                int m = act.Count, size = f + m;
                var a = new double[size, size + 1];
                for (int i = 0; i < f; i++)
                {
                    double rhs = -linearObjective[free[i]];
                    for (int j = 0; j < n; j++)
                    {
                        // Q[i,j] + Q[j,i] is the gradient of x'Qx. It equals 2Q only for symmetric
                        // Q, so a non-symmetric Q acts as its symmetric part.
                        double q = quadraticObjective[free[i], j] + quadraticObjective[j, free[i]];
                        if (free.Contains(j)) a[i, free.IndexOf(j)] = q;
                        else rhs -= q * x0[j];
                    }
                    // The multiplier values are discarded after solving; the choice between
                    // subsets rests on feasibility and cost alone.
                    for (int k = 0; k < m; k++) a[i, f + k] = -g[act[k]][free[i]];
                    a[i, size] = rhs;
                }
                for (int k = 0; k < m; k++)
                {
                    double rhs = h[act[k]];
                    for (int j = 0; j < n; j++)
                    {
                        if (free.Contains(j)) a[f + k, free.IndexOf(j)] = g[act[k]][j];
                        else rhs -= g[act[k]][j] * x0[j];
                    }
                    a[f + k, size] = rhs;
                }
                // A singular matrix makes GaussSolve return null and the subset is skipped. This
                // happens, for example, when a row and its own negation are both active.
                var y = GaussSolve(a, size);
                if (y == null) return null;
                var x = (double[])x0.Clone();
                for (int i = 0; i < f; i++) x[free[i]] = y[i];
                return x;
            }

            bool IsFeasible(double[] x)
            {
                for (int k = 0; k < g.Count; k++)
                {
                    double s = 0;
                    for (int j = 0; j < n; j++) s += g[k][j] * x[j];
                    // Allows a slack that grows with the bound. With h = 100 the limit is 100 -
                    // 1.01e-5, so a row sum of 99.99999 still passes.
                    if (s < h[k] - 1e-7 * (1 + System.Math.Abs(h[k]))) return false;
                }
                return true;
            }

            double Cost(double[] x)
            {
                double s = 0;
                for (int i = 0; i < n; i++)
                {
                    s += linearObjective[i] * x[i];
                    // Sums c.x and x'Qx over every entry of Q, the objective the stationarity
                    // system was built from.
                    for (int j = 0; j < n; j++) s += x[i] * quadraticObjective[i, j] * x[j];
                }
                return s;
            }
        }

        private static void AddInequality(List<double[]> g, List<double> h, double[] row, double lower, double upper)
        {
            if (!double.IsInfinity(lower))
            {
                g.Add(row);
                h.Add(lower);
            }
            if (!double.IsInfinity(upper))
            {
                var neg = new double[row.Length];
                for (int i = 0; i < row.Length; i++) neg[i] = -row[i];
                g.Add(neg);
                h.Add(-upper);
            }
        }

        /// <summary>Gaussian elimination with partial pivoting on an augmented matrix; null when singular.</summary>
        internal static double[] GaussSolve(double[,] a, int size)
        {
            for (int c = 0; c < size; c++)
            {
                int p = c;
                for (int r = c + 1; r < size; r++)
                    if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[p, c])) p = r;
                // Pivot magnitudes below the absolute 1e-9 count as singular; the augmented array
                // is changed in place.
                if (System.Math.Abs(a[p, c]) < Tolerance) return null;
                if (p != c)
                    for (int k = 0; k <= size; k++) { var t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
                for (int r = c + 1; r < size; r++)
                {
                    double factor = a[r, c] / a[c, c];
                    for (int k = c; k <= size; k++) a[r, k] -= factor * a[c, k];
                }
            }
            var x = new double[size];
            for (int r = size - 1; r >= 0; r--)
            {
                double s = a[r, size];
                for (int k = r + 1; k < size; k++) s -= a[r, k] * x[k];
                // With size 0 an empty array comes back, which is how a problem with no free
                // variables still yields its fixed point for the feasibility check.
                x[r] = s / a[r, r];
            }
            return x;
        }
    }

    /// <summary>
    /// A 3x3 linear system SystemMatrix * x = b (3 rows of 4 values), solved by Cramer's rule.
    /// </summary>
    public class EquationSolver3x4
    {
        public double[,] SystemMatrix { get; } = new double[3, 3];
        public double[] b { get; } = new double[3];

        /// <summary>False when the determinant is (near) zero.</summary>
        public bool Cramer(out GenericVector solution)
        {
            solution = null;
            double det = Det(SystemMatrix);
            // Example: SystemMatrix as the identity and b = (1, 2, 3) give det 1. Replacing each
            // column by b gives determinants 1, 2 and 3, so the solution is (1, 2, 3).
            if (BfMath.IsZero(det)) return false;
            solution = new GenericVector(3);
            for (int c = 0; c < 3; c++)
            {
                var m = (double[,])SystemMatrix.Clone();
                for (int r = 0; r < 3; r++) m[r, c] = b[r];
                solution[c] = Det(m) / det;
            }
            return true;
        }

        /// <summary>
        /// Cofactor expansion along the first row.
        /// </summary>
        private static double Det(double[,] m)
            => m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
             - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
             + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
    }
}
