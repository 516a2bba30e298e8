/*
 * System for a solver: it reports equation and variable counts, takes a perturbation, and
 * evaluates into rhs from x.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISolvable
    {
        void GetSystemSize(out int nEq, out int nVar);
        void SetPerturbation(GenericVector dx);
        void Evaluate(GenericVector rhs, GenericVector x);
        void Evaluate(GenericVector rhs, GenericVector nullSpaceOptimization, GenericVector x);
    }
}
