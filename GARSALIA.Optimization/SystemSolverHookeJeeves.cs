using System;
using System.Threading;
using GARSALIA.Logging;

namespace GARSALIA.Optimization
{
    /// <summary>
    /// Direct search (Hooke-Jeeves pattern search) on the root mean square of the system's
    /// residuals; needs no derivatives. Each variable is tried at +/- PerturbGain times its
    /// perturbation value; improving moves are repeated as a pattern, and when nothing improves
    /// the gain is halved, until it falls below MinPerturbGain.
    /// </summary>
    public class SystemSolverHookeJeeves : SystemSolverBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(SystemSolverHookeJeeves));

        public SystemSolverHookeJeeves(ISolveable system) : base(system)
        {
        }

        /// <summary>Starting step, as a multiple of each variable's perturbation value.</summary>
        public double PerturbGain { get; set; } = 1000;

        /// <summary>The search ends once the step gain has been halved below this.</summary>
        public double MinPerturbGain { get; set; } = 0.01;

        /// <summary>Root mean square of the residuals at the solution.</summary>
        public double FinalObjective { get; private set; }

        /// <summary>Exploratory passes of the last solve.</summary>
        public int IterationCount { get; private set; }

        /// <summary>System evaluations of the last solve.</summary>
        public int EvaluationCount { get; private set; }

        private double[] rhs;

        public override bool Solve(CancellationTokenSource cancelToken = null)
        {
            IterationCount = 0;
            EvaluationCount = 0;
            try
            {
                system.GetSystemSize(out int n, out int m);
                var x = new double[n];
                var dx = new double[n];
                rhs = new double[m];
                system.GetXFromObject(x);
                system.GetPerturbationValues(dx);

                double best = Objective(x, cancelToken);
                if (double.IsNaN(best))
                {
                    logger.Warn("Solve: residuals at the start are not finite");
                    return false;
                }

                double gain = PerturbGain;
                while (gain >= MinPerturbGain && n > 0)
                {
                    IterationCount++;
                    var xNew = (double[])x.Clone();
                    double fNew = Explore(xNew, best, dx, gain, cancelToken);
                    if (fNew < best)
                    {
                        // pattern moves: keep going in the direction that improved
                        while (true)
                        {
                            var pattern = new double[n];
                            for (int j = 0; j < n; j++)
                            {
                                pattern[j] = 2 * xNew[j] - x[j];
                            }
                            x = xNew;
                            best = fNew;
                            double fPattern = Objective(pattern, cancelToken);
                            fPattern = Explore(pattern, double.IsNaN(fPattern) ? double.MaxValue : fPattern, dx, gain, cancelToken);
                            IterationCount++;
                            if (!(fPattern < best))
                            {
                                break;
                            }
                            xNew = pattern;
                            fNew = fPattern;
                        }
                    }
                    else
                    {
                        gain *= 0.5;
                    }
                }

                system.SetObjectFromX(x);
                Array.Clear(rhs, 0, m);
                system.EvaluateSystem(rhs, true, cancelToken);
                EvaluationCount++;
                FinalObjective = Rms(SumOfSquares(rhs), m);
                return true;
            }
            catch (OperationCanceledException)
            {
                logger.Info("Solve cancelled");
                return false;
            }
        }

        /// <summary>Tries +/- the step on each variable in turn, keeping what improves.</summary>
        private double Explore(double[] x, double fx, double[] dx, double gain, CancellationTokenSource cancelToken)
        {
            for (int j = 0; j < x.Length; j++)
            {
                double start = x[j];
                double step = gain * dx[j];
                foreach (var trial in new[] { start + step, start - step })
                {
                    x[j] = trial;
                    double f = Objective(x, cancelToken);
                    if (f < fx)
                    {
                        fx = f;
                        start = trial;
                        break;
                    }
                }
                x[j] = start;
            }
            return fx;
        }

        private double Objective(double[] x, CancellationTokenSource cancelToken)
        {
            cancelToken?.Token.ThrowIfCancellationRequested();
            Evaluate(x, rhs, false, cancelToken);
            EvaluationCount++;
            return Rms(SumOfSquares(rhs), rhs.Length);
        }

        private static double Rms(double sumOfSquares, int count)
        {
            return Math.Sqrt(sumOfSquares / Math.Max(count, 1));
        }
    }
}
