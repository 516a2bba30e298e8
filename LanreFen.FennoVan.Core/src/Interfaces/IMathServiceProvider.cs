/*
 * Factory for math services: splines, LU, SVD and Cholesky decompositions, matrix operations,
 * random numbers and solvers.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IMathServiceProvider
    {
        IPointSpline GetSpline(Point[] points);
        ITransformSpline GetSpline(Transform[] transforms);

        ILuDecomposition GetLuDecomposition(Matrix matrix);
        ISingularValueDecomposition GetSvdDecomposition(Matrix matrix);
        ICholeskyDecomposition GetCholeskyDecomposition(Matrix matrix);

        IMatrixOperations GetMatrixOperations(Matrix matrix);

        IRandom GetRandomGenerator();

        /// <summary>
        /// Builds a Levenberg-Marquardt solver from a solvable system, its settings and a Jacobian
        /// solver.
        /// </summary>
        ISolver GetLevenbergMarquartSolver(ISolvable solvable, ISolverSettings settings, IJacobianSolver jacobian);

        IQuadraticSolver GetQuadraticProgramSolver();
    }
}
