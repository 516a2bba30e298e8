/*
 * Quadratic program solver taking linear and quadratic objectives, a constraint matrix with lower
 * and upper bounds, and variable bounds; it returns success plus the optimum and cost.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IQuadraticSolver
    {
        bool SolveQuadraticProgram(
            double[] linearObjective,
            Matrix quadraticObjective,
            Matrix constraints,
            double[] constraintLowerBounds,
            double[] constraintUpperBounds,
            double[] variableLowerBounds,
            double[] variableUpperBounds,
            out double[] optimum,
            out double cost);
    }
}
