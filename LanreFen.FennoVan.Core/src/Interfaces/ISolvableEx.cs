/*
 * Same contract as ISolvable, except that each Evaluate also receives a caller-supplied state of
 * reference type T.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface ISolvableEx<T> where T : class
    {
        void GetSystemSize(out int nEq, out int nVar);
        void SetPerturbation(GenericVector dx);
        void Evaluate(GenericVector rhs, GenericVector x, T state);
        void Evaluate(GenericVector rhs, GenericVector nullSpaceOptimization, GenericVector x, T state);
    }
}
