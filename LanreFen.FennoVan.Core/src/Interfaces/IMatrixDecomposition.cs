/*
 * Common decomposition contract: a robustness value, solving for a right-hand side, and inversion,
 * each with optional settings.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IMatrixDecomposition
    {
        double Robustness { get; }
        GenericVector Solve(GenericVector rhs, ISolverSettings settings = null);
        Matrix Inverse(ISolverSettings settings = null);
    }
}
