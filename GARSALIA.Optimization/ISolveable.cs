using System.Threading;

namespace GARSALIA.Optimization
{
    /// <summary>
    /// A system of equations a solver can work on: the object hands out its variables (x), a
    /// perturbation per variable for numerical derivatives, and the residuals (rhs) for its
    /// current state. The solver drives the object only through these calls.
    /// </summary>
    public interface ISolveable
    {
        /// <summary>Number of variables and of equations (residuals).</summary>
        void GetSystemSize(out int variablesX, out int equationsRHS);

        /// <summary>Fills one finite-difference step per variable, in the order of x.</summary>
        void GetPerturbationValues(double[] dx);

        /// <summary>Reads the object's current variables into x.</summary>
        void GetXFromObject(double[] x);

        /// <summary>Sets the object's state from x.</summary>
        void SetObjectFromX(double[] x);

        /// <summary>
        /// Computes the residuals of the current state. The solver passes finalEvaluation once,
        /// after it has set the solution.
        /// </summary>
        void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null);
    }
}
