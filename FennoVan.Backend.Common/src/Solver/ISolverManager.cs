using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Common.Solver
{
    /// <summary>
    /// Available solvers indexed by <see cref="BfKey"/>.
    /// </summary>
    public interface ISolverManager
    {
        /// <summary>
        /// Gets the solver even if it doesn't have a real lowend controller implementing it.
        /// </summary>
        /// <param name="machineId">The identifier of the solver intended.</param>
        /// <returns>A working solver instance otherwise <code>null</code></returns>
        IMachineSolver GetSolver(BfKey machineId);
        /// <summary>
        /// Planner view of the same machine; each machine has its own planner.
        /// </summary>
        IPlannerSolver GetPlannerSolver(BfKey machineId);
    }
}
