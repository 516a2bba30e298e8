using System;
using System.Linq;
using System.Text;
using System.Threading;
using GARSALIA.Logging;

namespace GARSALIA.Optimization
{
    /// <summary>
    /// Non-linear least squares solver (Levenberg-Marquardt): minimizes the sum of squares of the
    /// system's residuals. The Jacobian comes from forward finite differences with the system's
    /// perturbation values; each step is solved through the singular value decomposition of the
    /// Jacobian (from <see cref="GarsaliaOptimizationMathProviderFactoryInstance"/>), dropping
    /// directions whose singular value is below SingularValueRatioTolerance times the largest.
    /// </summary>
    public class SystemSolver : SystemSolverBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(SystemSolver));

        private const double InitialDamping = 1e-3;
        private const double MinDamping = 1e-12;
        private const double MaxDamping = 1e12;

        public SystemSolver(ISolveable system) : base(system)
        {
        }

        /// <summary>
        /// Convergence tolerance: the solve ends when a step lowers the sum of squares by less than
        /// this fraction, or when no variable moves by more than
        /// Tolerance / VariableStagnationMultiplier * (1 + |x|).
        /// </summary>
        public double Tolerance { get; set; } = 1e-7;

        /// <summary>Most iterations (Jacobian evaluations) before the solve gives up and fails.</summary>
        public int MaxIterations { get; set; } = 5000;

        /// <summary>
        /// Singular values smaller than this ratio of the largest are treated as zero: the step
        /// does not move along their directions.
        /// </summary>
        public double SingularValueRatioTolerance { get; set; } = 1e-6;

        /// <summary>
        /// Divides Tolerance to give the variable stagnation limit; e.g. 1e-3 turns a tolerance of
        /// 1e-7 into a stagnation limit of 1e-4.
        /// </summary>
        public double VariableStagnationMultiplier { get; set; } = 1.0;

        /// <summary>Logs the Jacobian, the singular values and each step.</summary>
        public bool EnableDebugTraces { get; set; }

        /// <summary>
        /// Smallest over largest singular value of the (perturbation-scaled) Jacobian at the
        /// solution: near 1 is well conditioned, near 0 means some variable is poorly determined.
        /// </summary>
        public double RobustnessFactor { get; private set; } = 1.0;

        public override bool Solve(CancellationTokenSource cancelToken = null)
        {
            try
            {
                return SolveLM(cancelToken);
            }
            catch (OperationCanceledException)
            {
                logger.Info("Solve cancelled");
                return false;
            }
        }

        private bool SolveLM(CancellationTokenSource cancelToken)
        {
            int iterations = 0;
            system.GetSystemSize(out int n, out int m);
            var x = new double[n];
            var dx = new double[n];
            system.GetXFromObject(x);
            system.GetPerturbationValues(dx);
            for (int j = 0; j < n; j++)
            {
                if (dx[j] == 0 || double.IsNaN(dx[j]))
                {
                    dx[j] = 1e-7 * (1 + Math.Abs(x[j]));
                }
            }

            var f = new double[m];
            Evaluate(x, f, false, cancelToken);
            double cost = SumOfSquares(f);
            if (double.IsNaN(cost))
            {
                logger.Warn("Solve: residuals at the start are not finite");
                return false;
            }

            if (n == 0 || m == 0)
            {
                RobustnessFactor = n == 0 ? 1.0 : 0.0;
                Evaluate(x, f, true, cancelToken);
                return n == 0;
            }

            var factory = GarsaliaOptimizationMathProviderFactoryInstance.Instance;
            if (factory == null)
            {
                logger.Error("Solve: no math provider installed in GarsaliaOptimizationMathProviderFactoryInstance");
                return false;
            }
            var svd = factory.GetSingularValueDecompositionInstance();

            double stagnation = Tolerance / (VariableStagnationMultiplier > 0 ? VariableStagnationMultiplier : 1.0);
            double damping = InitialDamping;
            var jac = new double[m, n];
            var fp = new double[m];
            var xp = new double[n];
            var fn = new double[m];
            bool converged = false;

            while (!converged)
            {
                if (iterations >= MaxIterations)
                {
                    logger.Warn($"Solve: no convergence in {MaxIterations} iterations");
                    Evaluate(x, f, false, cancelToken);
                    return false;
                }
                iterations++;
                cancelToken?.Token.ThrowIfCancellationRequested();

                // Jacobian scaled by the perturbations: column j = f(x + dx_j) - f(x), the
                // derivative with respect to x_j / dx_j.
                for (int j = 0; j < n; j++)
                {
                    Array.Copy(x, xp, n);
                    xp[j] += dx[j];
                    Evaluate(xp, fp, false, cancelToken);
                    for (int i = 0; i < m; i++)
                    {
                        jac[i, j] = fp[i] - f[i];
                    }
                }

                svd.SetAMatrixAndDecompose(jac);
                double[] s = svd.GetSingularValues();
                double[,] v = svd.GetVMatrix();
                double sMax = s.Length > 0 ? s.Max() : 0.0;
                RobustnessFactor = (sMax > 0 && s.Length >= n) ? s.Min() / sMax : 0.0;

                // gradient in the scaled variables, J^T f
                var g = new double[n];
                for (int j = 0; j < n; j++)
                {
                    double sum = 0;
                    for (int i = 0; i < m; i++)
                    {
                        sum += jac[i, j] * f[i];
                    }
                    g[j] = sum;
                }
                var vg = new double[s.Length];
                for (int k = 0; k < s.Length; k++)
                {
                    double sum = 0;
                    for (int j = 0; j < n; j++)
                    {
                        sum += v[j, k] * g[j];
                    }
                    vg[k] = sum;
                }

                if (EnableDebugTraces)
                {
                    TraceIteration(jac, f, s, cost);
                }

                if (sMax <= 0)
                {
                    // no residual depends on any variable: nothing to improve
                    converged = true;
                    break;
                }

                // damped steps until one lowers the sum of squares
                while (true)
                {
                    cancelToken?.Token.ThrowIfCancellationRequested();
                    double lambda = damping * sMax * sMax;
                    var step = new double[n];
                    for (int k = 0; k < s.Length; k++)
                    {
                        if (s[k] < SingularValueRatioTolerance * sMax)
                        {
                            continue;
                        }
                        double c = -vg[k] / (s[k] * s[k] + lambda);
                        for (int j = 0; j < n; j++)
                        {
                            step[j] += c * v[j, k];
                        }
                    }

                    bool stagnant = true;
                    for (int j = 0; j < n; j++)
                    {
                        step[j] *= dx[j];
                        xp[j] = x[j] + step[j];
                        if (Math.Abs(step[j]) > stagnation * (1 + Math.Abs(x[j])))
                        {
                            stagnant = false;
                        }
                    }

                    Evaluate(xp, fn, false, cancelToken);
                    double newCost = SumOfSquares(fn);
                    if (EnableDebugTraces)
                    {
                        logger.Debug($"  damping {damping:G3} step [{string.Join(", ", step.Select(d => d.ToString("G6")))}] cost {newCost:G10}");
                    }

                    if (!double.IsNaN(newCost) && newCost < cost)
                    {
                        double decrease = cost - newCost;
                        Array.Copy(xp, x, n);
                        Array.Copy(fn, f, m);
                        converged = stagnant || newCost == 0 || decrease <= Tolerance * cost;
                        cost = newCost;
                        damping = Math.Max(damping / 10, MinDamping);
                        break;
                    }

                    if (stagnant)
                    {
                        // the step is already below the stagnation limit: x is the minimum
                        converged = true;
                        break;
                    }
                    damping *= 10;
                    if (damping > MaxDamping)
                    {
                        converged = true;
                        break;
                    }
                }
            }

            Evaluate(x, f, true, cancelToken);
            if (EnableDebugTraces)
            {
                logger.Debug($"Solve converged after {iterations} iterations, sum of squares {cost:G10}, robustness {RobustnessFactor:G6}");
            }
            return true;
        }

        private static void TraceIteration(double[,] jac, double[] f, double[] s, double cost)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"SystemSolver: sum of squares {cost:G10}");
            sb.AppendLine($"  singular values [{string.Join(", ", s.Select(d => d.ToString("G6")))}]");
            for (int i = 0; i < jac.GetLength(0); i++)
            {
                sb.Append($"  rhs {f[i],14:G8} | J");
                for (int j = 0; j < jac.GetLength(1); j++)
                {
                    sb.Append($" {jac[i, j],14:G8}");
                }
                sb.AppendLine();
            }
            logger.Debug(sb.ToString());
        }
    }
}
