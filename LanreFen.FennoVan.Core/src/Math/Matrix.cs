/*
 * Holds a dense matrix of doubles in one flat array stored column by column, so element (r, c)
 * lives at index c * RowCount + r. The factories fill that array from other arrays, a diagonal,
 * the identity or a 3-component vector. Instance methods read rows, columns and diagonals, and
 * write sub-blocks in place. The operators always return new matrices. Only the array is marked
 * for JSON; the dimensions are get-only and unmarked. The reuse constructor and GetAsColMajorArray
 * share the backing array with the caller, so a write through either one is seen by the other.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math {
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Matrix {
        /// <summary>
        /// Its length is rows * columns when built from dimensions; the array constructor takes its
        /// length from the passed array instead.
        /// </summary>
        [JsonProperty]
        private readonly double[] _data;


        public int RowCount { get; }

        public int ColumnCount { get; }

        /// <summary>
        /// False when either dimension is zero.
        /// </summary>
        public bool HasValues => this._data.Length > 0;

        public bool HasNaN => this._data.Any(double.IsNaN);


        /// <summary>
        /// Fills column by column, so the array is read in storage order; a 2x2 from {1, 2, 3, 4}
        /// gets column 0 = (1, 2) and column 1 = (3, 4). A shorter array throws on indexing, and
        /// extra values are ignored.
        /// </summary>
        public static Matrix CreateFromColumnMajorArray(int row, int column, params double[] array) {
            var matrix = new Matrix(row, column);

            var count = 0;
            for(var c = 0; c < column; c++) {
                for(var r = 0; r < row; r++) {
                    matrix[r, c] = array[count++];
                }
            }

            return matrix;
        }

        /// <summary>
        /// The same {1, 2, 3, 4} for a 2x2 gives row 0 = (1, 2) and row 1 = (3, 4), the transpose
        /// of the column-major result.
        /// </summary>
        public static Matrix CreateFromRowMajorArray(int row, int column, params double[] array) {
            var matrix = new Matrix(row, column);

            var count = 0;
            for(var r = 0; r < row; r++) {
                for(var c = 0; c < column; c++) {
                    matrix[r, c] = array[count++];
                }
            }

            return matrix;
        }

        /// <summary>
        /// Square of size diagonal.Count, with zeros off the diagonal.
        /// </summary>
        public static Matrix CreateFromDiagonal(GenericVector diagonal) {
            var matrix = new Matrix(diagonal.Count);
            for(var i = 0; i < diagonal.Count; i++) {
                matrix[i, i] = diagonal[i];
            }
            return matrix;
        }

        public static Matrix CreateIdentity(int n) {
            var matrix = new Matrix(n);
            for(var i = 0; i < n; i++) {
                matrix[i, i] = 1.0;
            }
            return matrix;
        }

        /// <summary>
        /// Sets only indices 0..2 and leaves the diagonal zero, so multiplying it by w gives vector
        /// cross w; for vector (1, 0, 0), [1, 2] = -1 and [2, 1] = 1.
        /// </summary>
        public static Matrix CreateSkewSymmetric(Vector vector) {
           return new Matrix(vector.Count) {
                [0, 1] = -vector.Z,
                [0, 2] = vector.Y,
                [1, 0] = vector.Z,
                [1, 2] = -vector.X,
                [2, 0] = -vector.Y,
                [2, 1] = vector.X
            };
        }


        public Matrix(int n) : this(n, n) {

        }

        public Matrix(int rows, int columns) {
            this.RowCount = rows;
            this.ColumnCount = columns;
            this._data = new double[rows * columns];
        }

        /// <summary>
        /// Goes through the array constructor with reuse false, so the copy gets its own array.
        /// </summary>
        public Matrix(Matrix matrix) : this(matrix.RowCount, matrix.ColumnCount, matrix._data) {

        }

        /// <summary>
        /// With reuse the caller's array becomes the storage and changes to it show in the matrix;
        /// otherwise it is copied element by element. The array length is not checked against rows
        /// * columns.
        /// </summary>
        public Matrix(int rows, int columns, double[] matrix, bool reuse = false) {
            this.RowCount = rows;
            this.ColumnCount = columns;

            if(reuse) {
                this._data = matrix;
            }
            else {
                this._data = new double[matrix.Length];
                for(var i = 0; i < matrix.Length; i++) {
                    this._data[i] = matrix[i];
                }
            }

        }


        /// <summary>
        /// Returns the backing array itself, so writing to it changes the matrix.
        /// </summary>
        public double[] GetAsColMajorArray() {
            return this._data;
        }

        public double[,] GetAsMultiDimensionalArray() {
            var matrix = new double[this.RowCount, this.ColumnCount];
            for(var r = 0; r < this.RowCount; r++) {
                for(var c = 0; c < this.ColumnCount; c++) {
                    matrix[r, c] = this[r, c];
                }
            }
            return matrix;
        }

        /// <summary>
        /// Raises each column's sum of |a|^p to q/p, adds those over columns, then takes the 1/q
        /// root; p = q = 2 gives the Frobenius norm, e.g. a column (3, 4) gives sqrt(9 + 16) = 5.
        /// The cast keeps q / p from truncating, e.g. q = 1, p = 2 would become 0.
        /// </summary>
        public double LpqNorm(int p, int q) {
            var sum = 0.0;
            for(var c = 0; c < this.ColumnCount; c++) {
                var sumCols = 0.0;
                for(var r = 0; r < this.RowCount; r++) {
                    sumCols += BfMath.Pow(BfMath.Abs(this[r, c]), p);
                }
                sum += BfMath.Pow(sumCols, (double) q / p);
            }
            return BfMath.Pow(sum, 1.0 / q);
        }

        /// <summary>
        /// Length is min(RowCount, ColumnCount), so non-square matrices give the leading diagonal.
        /// </summary>
        public GenericVector Diagonal() {
            var n = BfMath.Min(this.RowCount, this.ColumnCount);
            var vector = new GenericVector(n);
            for(var i = 0; i < n; i++) {
                vector[i] = this[i, i];
            }
            return vector;
        }

        /// <summary>
        /// Writes the last column separately so each row ends in "]" with no trailing comma.
        /// </summary>
        public override string ToString() {
            var res = string.Empty;
            for(var r = 0; r < this.RowCount; r++) {
                res += "[";
                for(var c = 0; c < this.ColumnCount - 1; c++) {
                    res += this[r, c] + ", ";
                }
                res += this[r, this.ColumnCount - 1] + "]" + Environment.NewLine;
            }
            return res;
        }


        /// <summary>
        /// Copies raw storage only; other keeps its own dimensions, so it needs an array at least
        /// as long and the same shape to read the same values.
        /// </summary>
        public void CopyTo(Matrix other) {
            this._data.CopyTo(other._data, 0);
        }

        public Matrix Clone() {
            return new Matrix(this);
        }

        public Matrix Transpose() {
            var matrix = new Matrix(this.ColumnCount, this.RowCount);
            for(var r = 0; r < this.RowCount; r++) {
                for(var c = 0; c < this.ColumnCount; c++) {
                    matrix[c, r] = this[r, c];
                }
            }
            return matrix;
        }

        public void Clear() {
            for(var i = 0; i < this._data.Length; i++) {
                this._data[i] = 0;
            }
        }

        /// <summary>
        /// Places matrix with its top-left at (rowStart, columnStart); the block must fit, because
        /// a row past RowCount maps into the next column of the flat array.
        /// </summary>
        public void SetSubMatrix(int rowStart, int columnStart, Matrix matrix) {
            for(var r = 0; r < matrix.RowCount; r++) {
                for(var c = 0; c < matrix.ColumnCount; c++) {
                    this[r + rowStart, c + columnStart] = matrix[r, c];
                }
            }
        }

        /// <summary>
        /// Writes the vector downward as part of column columnStart, starting at rowStart.
        /// </summary>
        public void SetSubMatrix(int rowStart, int columnStart, GenericVector vector) {
            for(var r = 0; r < vector.Count; r++) {
                this[r + rowStart, columnStart] = vector[r];
            }
        }

        public void SetSubMatrix(int rowStart, int columnStart, NormalVector vector) {
            for(var r = 0; r < vector.Count; r++) {
                this[r + rowStart, columnStart] = vector[r];
            }
        }

        public void SetSubMatrix(int rowStart, int columnStart, Vector vector) {
            for(var r = 0; r < vector.Count; r++) {
                this[r + rowStart, columnStart] = vector[r];
            }
        }


        public GenericVector Row(int row) {
            var vector = new GenericVector(this.ColumnCount);
            for(var c = 0; c < this.ColumnCount; c++) {
                vector[c] = this[row, c];
            }
            return vector;
        }

        public void SetRow(int row, GenericVector vector) {
            for(var c = 0; c < this.ColumnCount; c++) {
                this[row, c] = vector[c];
            }
        }

        public GenericVector Column(int column) {
            var vector = new GenericVector(this.RowCount);
            for(var r = 0; r < this.RowCount; r++) {
                vector[r] = this[r, column];
            }
            return vector;
        }

        public void SetColumn(int column, GenericVector vector) {
            for(var r = 0; r < this.RowCount; r++) {
                this[r, column] = vector[r];
            }
        }

        /// <summary>
        /// Keeps this matrix's shape and copies only the leading diagonal; all other entries stay
        /// zero.
        /// </summary>
        public Matrix GetDiagonalMatrix() {
            var matrix = new Matrix(this.RowCount, this.ColumnCount);
            for(var i = 0; i < BfMath.Min(this.RowCount, this.ColumnCount); i++) {
                matrix[i, i] = this[i, i];
            }
            return matrix;
        }

        public GenericVector GetDiagonalVector() {
            var vector = new GenericVector(BfMath.Min(this.RowCount, this.ColumnCount));
            for(var i = 0; i < BfMath.Min(this.RowCount, this.ColumnCount); i++) {
                vector[i] = this[i, i];
            }
            return vector;
        }


        /// <summary>
        /// Needs a.ColumnCount == b.RowCount; the result is a.RowCount x b.ColumnCount, e.g. 2x3
        /// times 3x4 gives 2x4, each entry a dot product over i.
        /// </summary>
        public static Matrix operator *(Matrix a, Matrix b) {
            var matrix = new Matrix(a.RowCount, b.ColumnCount);
            for(var r = 0; r < a.RowCount; r++) {
                for(var c = 0; c < b.ColumnCount; c++) {
                    var sum = 0.0;
                    for(var i = 0; i < a.ColumnCount; i++) {
                        sum += a[r, i] * b[i, c];
                    }
                    matrix[r, c] = sum;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Adds over flat storage indices, which lines up element by element only when b has the
        /// same shape as a.
        /// </summary>
        public static Matrix operator +(Matrix a, Matrix b) {
            var n = new Matrix(a.RowCount, a.ColumnCount);
            for(var i = 0; i < a._data.Length; i++) {
                n[i] = a[i] + b[i];
            }
            return n;
        }

        public static Matrix operator -(Matrix a, Matrix b) {
            var n = new Matrix(a.RowCount, a.ColumnCount);
            for(var i = 0; i < a._data.Length; i++) {
                n[i] = a[i] - b[i];
            }
            return n;
        }

        /// <summary>
        /// Scales every element, giving a new matrix of the same shape.
        /// </summary>
        public static Matrix operator *(Matrix a, double b) {
            var matrix = new Matrix(a.RowCount, a.ColumnCount);
            for(var r = 0; r < a.RowCount; r++) {
                for(var c = 0; c < a.ColumnCount; c++) {
                    matrix[r, c] = a[r, c] * b;
                }
            }
            return matrix;
        }

        public static Matrix operator *(double b, Matrix a) {
            var matrix = new Matrix(a.RowCount, a.ColumnCount);
            for(var r = 0; r < a.RowCount; r++) {
                for(var c = 0; c < a.ColumnCount; c++) {
                    matrix[r, c] = a[r, c] * b;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Accumulates row r's dot product into result[r]; b needs at least a.ColumnCount entries.
        /// </summary>
        public static GenericVector operator *(Matrix a, GenericVector b) {
            var result = new GenericVector(a.RowCount);
            for(var r = 0; r < a.RowCount; r++) {
                for(var c = 0; c < a.ColumnCount; c++) {
                    result[r] += a[r, c] * b[c];
                }
            }
            return result;
        }

        /// <summary>
        /// Column-major lookup: with 3 rows, (1, 2) maps to 2 * 3 + 1 = 7. Only the flat index is
        /// bounds-checked.
        /// </summary>
        public double this[int row, int column] {
            get => this._data[(column * this.RowCount) + row];
            set => this._data[(column * this.RowCount) + row] = value;
        }

        /// <summary>
        /// Raw storage access, used by the element-wise operators to skip the row/column
        /// arithmetic.
        /// </summary>
        internal double this[int arrayIndex] {
            get => this._data[arrayIndex];
            set => this._data[arrayIndex] = value;
        }

    }
}
