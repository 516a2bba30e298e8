/*
 * Matrix operations: determinant, eigen decomposition returned through out parameters, inverse and
 * pseudo-inverse.
 */
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IMatrixOperations
    {
        double Determinante();
        void GetEigenDecomposition(out GenericVector eigenValues, out Matrix eigenVectors);
        Matrix Inverse();
        Matrix PseudoInverse();
    }
}
