/*
 * Contract pairing a Compute call on x and dx with a Jacobian matrix property.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IJacobianSolver
    {
        void Compute(GenericVector x, GenericVector dx, int nActualEquations = -1);
        Matrix Jacobian { get; }
    }
}
