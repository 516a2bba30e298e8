using System;
using System.Threading;

namespace GARSALIA.Optimization
{
    /// <summary>
    /// Common base of the solvers that work on an <see cref="ISolveable"/>.
    /// </summary>
    public abstract class SystemSolverBase
    {
        protected readonly ISolveable system;

        protected SystemSolverBase(ISolveable system)
        {
            this.system = system ?? throw new ArgumentNullException(nameof(system));
        }

        /// <summary>
        /// Solves the system from the object's current state and leaves the object at the solution.
        /// Returns false when no solution was found or the solve was cancelled.
        /// </summary>
        public abstract bool Solve(CancellationTokenSource cancelToken = null);

        /// <summary>Sets the object from x and returns its residuals (rhs cleared first).</summary>
        protected void Evaluate(double[] x, double[] rhs, bool finalEvaluation, CancellationTokenSource cancelToken)
        {
            system.SetObjectFromX(x);
            Array.Clear(rhs, 0, rhs.Length);
            system.EvaluateSystem(rhs, finalEvaluation, cancelToken);
        }

        /// <summary>Sum of squares, or NaN when a residual is not finite.</summary>
        protected static double SumOfSquares(double[] rhs)
        {
            double sum = 0;
            foreach (var r in rhs)
            {
                if (double.IsNaN(r) || double.IsInfinity(r))
                {
                    return double.NaN;
                }
                sum += r * r;
            }
            return sum;
        }
    }
}
