// Stand-in for the Extreme Optimization matrix, vector and singular value decomposition types
// (commercial library, not available here). Only double values are supported; the work is done
// by MathNet.Numerics.
using System;
using MNMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;
using MNVector = MathNet.Numerics.LinearAlgebra.Vector<double>;
using Extreme.Mathematics.LinearAlgebra;

namespace Extreme.Mathematics
{
    public enum ArrayMutability
    {
        Immutable,
        Mutable
    }

    public static class Matrix
    {
        public static DenseMatrix<T> Create<T>(T[,] values, ArrayMutability mutability)
        {
            if (!(values is double[,] d))
            {
                throw new NotSupportedException("Only double matrices are supported.");
            }
            return new DenseMatrix<T>(MNMatrix.Build.DenseOfArray(d));
        }
    }

    public class DenseMatrix<T>
    {
        internal readonly MNMatrix inner;

        internal DenseMatrix(MNMatrix inner)
        {
            this.inner = inner;
        }

        public RowCollection Rows => new RowCollection(inner.RowCount);

        public int ColumnCount => inner.ColumnCount;

        public T GetValue(int row, int column)
        {
            return (T)(object)inner[row, column];
        }

        public SingularValueDecomposition<T> GetSingularValueDecomposition()
        {
            return new SingularValueDecomposition<T>(inner);
        }

        public static DenseVector<T> operator *(DenseMatrix<T> m, DenseVector<T> v)
        {
            return new DenseVector<T>(m.inner * v.inner);
        }

        public class RowCollection
        {
            internal RowCollection(int count)
            {
                Count = count;
            }

            public int Count { get; }
        }
    }

    public class DenseVector<T>
    {
        internal readonly MNVector inner;

        internal DenseVector(MNVector inner)
        {
            this.inner = inner;
        }

        public T[] ToArray()
        {
            return (T[])(object)inner.ToArray();
        }

        public static explicit operator DenseVector<T>(T[] values)
        {
            if (!(values is double[] d))
            {
                throw new NotSupportedException("Only double vectors are supported.");
            }
            return new DenseVector<T>(MNVector.Build.DenseOfArray(d));
        }
    }
}

namespace Extreme.Mathematics.LinearAlgebra
{
    /// <summary>
    /// Thin decomposition A = U S V^T of an m x n matrix: k = min(m, n) singular values in
    /// descending order, U is m x k, V is n x k. Computed by a thin QR followed by the SVD of the
    /// small square factor, so a tall matrix never builds an m x m U.
    /// </summary>
    public class SingularValueDecomposition<T>
    {
        private readonly DenseVector<T> singularValues;
        private readonly DenseMatrix<T> u;
        private readonly DenseMatrix<T> v;

        internal SingularValueDecomposition(MNMatrix a)
        {
            bool wide = a.RowCount < a.ColumnCount;
            MNMatrix tall = wide ? a.Transpose() : a;
            var qr = tall.QR(MathNet.Numerics.LinearAlgebra.Factorization.QRMethod.Thin);
            var svd = qr.R.Svd(true);
            MNMatrix left = qr.Q * svd.U;
            MNMatrix right = svd.VT.Transpose();
            singularValues = new DenseVector<T>(svd.S);
            u = new DenseMatrix<T>(wide ? right : left);
            v = new DenseMatrix<T>(wide ? left : right);
        }

        public DenseVector<T> SingularValues => singularValues;

        public DenseMatrix<T> LeftSingularVectors => u;

        public DenseMatrix<T> RightSingularVectors => v;

        /// <summary>V S^+ U^T, where singular values not above the tolerance count as zero.</summary>
        public DenseMatrix<T> GetPseudoInverse(double tolerance)
        {
            var s = singularValues.inner;
            var sInv = MNMatrix.Build.Diagonal(s.Count, s.Count, i => s[i] > tolerance ? 1.0 / s[i] : 0.0);
            return new DenseMatrix<T>(v.inner * sInv * u.inner.Transpose());
        }
    }
}
