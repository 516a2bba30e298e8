using GARSALIA.Optimization;
using System.Linq;

using Extreme.Mathematics;
using Extreme.Mathematics.LinearAlgebra;

namespace GARSALIA.Optimization.ExtremeOptimizationMathProvider
{
  /// <summary>
  /// An instance of the singular value decomposition provider that is based upon the
  /// Extreme.Mathematics.LinearAlgebra.SingularValueDecomposition class.
  /// </summary>
  internal class SVDProviderExtremeOptimization : ISingularValueDecompositionProvider
  {
    /// <summary>
    /// Null until SetAMatrixAndDecompose is called, so every getter needs that call first. Calling
    /// it again replaces the decomposition, and later getters then describe the new matrix.
    /// </summary>
    private SingularValueDecomposition<double> svd;

    /// <summary>
    /// Sets the a matrix.
    /// </summary>
    /// <param name="a">The matrix.</param>
    public void SetAMatrixAndDecompose(double[,] a)
    {
      // create the dense matri
      DenseMatrix<double> aMat = Matrix.Create(a, ArrayMutability.Mutable);

      // do the svd
      svd = aMat.GetSingularValueDecomposition();
    }

    /// <summary>
    /// Gets the singular values.
    /// </summary>
    /// <returns></returns>
    public double[] GetSingularValues()
    {
      return svd.SingularValues.ToArray();
    }

    /// <summary>
    /// Matrix Solve using back substitution.
    /// </summary>
    /// <param name="singularValueTolerance">The singular value tolerance.</param>
    /// <param name="rhs">The right hand side.</param>
    /// <returns></returns>
    public double[] BackSubstitute(double singularValueTolerance, double[] rhs)
    {
      // do the back substitution
      return (svd.GetPseudoInverse(singularValueTolerance) * (DenseVector<double>)rhs).ToArray();
    }

    /// <summary>
    /// Returns the V matrix
    /// </summary>
    /// <returns></returns>
    public double[,] GetVMatrix()
    {
      // allocate the points
      int numrows = svd.RightSingularVectors.Rows.Count;
      // The size is taken from the decomposition rather than the input, so the array always
      // matches the shape of the V matrix the library produced.
      int numcols = svd.RightSingularVectors.ColumnCount;
      double[,] v = new double[numrows, numcols];

      // fill in
      for (int i = 0; i < numrows; i++)
      {
        for (int j = 0; j < numcols; j++)
        {
          // Each element is copied into a new array, so changes the caller makes to the result do
          // not reach the stored decomposition.
          v[i, j] = svd.RightSingularVectors.GetValue(i, j);
        }
      }

      // return to caller
      return v;
    }

    /// <summary>
    /// Gets the U matrix.
    /// </summary>
    /// <returns></returns>
    public double[,] GetUMatrix()
    {
      // allocate the points
      int numrows = svd.LeftSingularVectors.Rows.Count;
      // The size is taken from the decomposition, so U's shape follows the library's result and
      // not a size assumed from the input matrix.
      int numcols = svd.LeftSingularVectors.ColumnCount;
      double[,] u = new double[numrows, numcols];

      // fill in
      for (int i = 0; i < numrows; i++)
      {
        for (int j = 0; j < numcols; j++)
        {
          // Each element is copied into a new array, so the returned U can be changed without
          // affecting later calls.
          u[i, j] = svd.LeftSingularVectors.GetValue(i, j);
        }
      }

      // return to caller
      return u;
    }
  }
}
