/*
 * SVD that adds singular values, both sets of singular vectors, and a Solve overload taking a
 * null-space optimization vector.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISingularValueDecomposition : IMatrixDecomposition
    {
        GenericVector SingularValues { get; }
        Matrix RightSingularVectors { get; }
        Matrix LeftSingularVectors { get; }

        GenericVector Solve(GenericVector rhs, GenericVector nullSpaceOptimization, ISolverSettings settings = null);
    }
}
