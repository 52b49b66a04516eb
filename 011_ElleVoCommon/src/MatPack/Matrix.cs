/*
 * Holds the values in one rectangular double array sized at construction, so a matrix never
 * changes shape, only its entries through the indexer. Transpose and the operators each build a
 * new matrix and leave their operands as they were. Inverse solves against an identity matrix of
 * matching size through Solve. Solve works on cloned arrays, reduces them to upper-triangular form
 * with row swaps, then back-substitutes column by column. The size checks throw before any work is
 * done.
 */
using System;
using System.Text;

namespace ElleVo.Common.MatPack
{
    /// <summary>
    /// Dense matrix of doubles, indexed [row, column] from zero, for the small least-squares,
    /// filter and transformation problems in the program.
    /// </summary>
    public class Matrix
    {
        private readonly double[,] elements;

        /// <summary>
        /// A rows x columns matrix of zeros.
        /// </summary>
        public Matrix(int rows, int columns)
        {
            // When both dimensions are bad, the exception names rows.
            if (rows < 1 || columns < 1)
            {
                throw new ArgumentOutOfRangeException(rows < 1 ? nameof(rows) : nameof(columns), "A matrix needs at least one row and one column");
            }

            elements = new double[rows, columns];
        }

        /// <summary>
        /// A rows x columns matrix with diagonalValue on the main diagonal and zeros elsewhere, so
        /// new Matrix(3, 3, 1) is the 3 x 3 identity.
        /// </summary>
        public Matrix(int rows, int columns, double diagonalValue) : this(rows, columns)
        {
            // A matrix that is not square gets its diagonal only along the shorter side; for
            // example, a 2 x 3 matrix sets [0,0] and [1,1].
            var n = Math.Min(rows, columns);
            for (var i = 0; i < n; i++)
            {
                elements[i, i] = diagonalValue;
            }
        }

        public int Rows => elements.GetLength(0);

        public int Columns => elements.GetLength(1);

        /// <summary>
        /// An index out of range throws IndexOutOfRangeException from the array.
        /// </summary>
        public double this[int row, int column]
        {
            get => elements[row, column];
            set => elements[row, column] = value;
        }

        public Matrix Transpose()
        {
            // The dimensions are swapped, so a 2 x 3 matrix gives a 3 x 2 result.
            var result = new Matrix(Columns, Rows);
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Columns; j++)
                {
                    result.elements[j, i] = elements[i, j];
                }
            }

            return result;
        }

        /// <summary>
        /// Inverse of a square matrix by Gauss-Jordan elimination with partial pivoting. Throws
        /// for a matrix that is not square or is singular.
        /// </summary>
        public Matrix Inverse
        {
            get
            {
                if (Rows != Columns)
                {
                    throw new InvalidOperationException("Only a square matrix has an inverse");
                }

                return Solve(new Matrix(Rows, Rows, 1.0));
            }
        }

        /// <summary>
        /// Solves this * X = rightHandSide for X by Gaussian elimination with partial pivoting.
        /// This matrix must be square, and rightHandSide must have as many rows; each of its
        /// columns is solved for. Neither operand is changed.
        /// </summary>
        public Matrix Solve(Matrix rightHandSide)
        {
            if (rightHandSide == null)
            {
                throw new ArgumentNullException(nameof(rightHandSide));
            }

            if (Rows != Columns)
            {
                throw new InvalidOperationException("Only a square system can be solved");
            }

            if (rightHandSide.Rows != Rows)
            {
                throw new ArgumentException("Right-hand side must have as many rows as the matrix", nameof(rightHandSide));
            }

            var n = Rows;
            var m = rightHandSide.Columns;
            // Elimination works on these copies, which keeps this matrix and rightHandSide
            // unchanged.
            var a = (double[,])elements.Clone();
            var b = (double[,])rightHandSide.elements.Clone();

            for (var col = 0; col < n; col++)
            {
                // The largest remaining entry of the column is taken as pivot, for stability.
                var pivot = col;
                var max = Math.Abs(a[col, col]);
                for (var r = col + 1; r < n; r++)
                {
                    var v = Math.Abs(a[r, col]);
                    if (v > max)
                    {
                        max = v;
                        pivot = r;
                    }
                }

                // A zero max means the rest of the column is all zero. A NaN at [col, col] makes
                // every v > max test false, so max stays NaN and is rejected here. Only an exact
                // zero counts as singular; a tiny pivot is accepted.
                if (max == 0.0 || double.IsNaN(max))
                {
                    throw new InvalidOperationException("Matrix is singular");
                }

                // Rows are swapped in a and b together so that each equation keeps its own
                // right-hand side.
                if (pivot != col)
                {
                    SwapRows(a, pivot, col);
                    SwapRows(b, pivot, col);
                }

                for (var r = col + 1; r < n; r++)
                {
                    // If a[col,col] is 2 and a[r,col] is 6, factor is 3, and taking away 3 times
                    // the pivot row zeroes a[r,col]. Columns left of col are already zero, so the
                    // inner loop starts at col.
                    var factor = a[r, col] / a[col, col];
                    if (factor == 0.0)
                    {
                        continue;
                    }

                    for (var c = col; c < n; c++)
                    {
                        a[r, c] -= factor * a[col, c];
                    }

                    for (var c = 0; c < m; c++)
                    {
                        b[r, c] -= factor * b[col, c];
                    }
                }
            }

            // After elimination a is upper triangular, so each unknown is found from the last row
            // up. For example, with rows [2 1 | 5] and [0 3 | 6], x1 is 6 / 3 = 2 and x0 is (5 −
            // 1·2) / 2 = 1.5.
            var x = new Matrix(n, m);
            for (var c = 0; c < m; c++)
            {
                for (var r = n - 1; r >= 0; r--)
                {
                    var sum = b[r, c];
                    for (var k = r + 1; k < n; k++)
                    {
                        sum -= a[r, k] * x.elements[k, c];
                    }

                    // a[r, r] is a pivot that passed the singularity check, so it is not zero.
                    x.elements[r, c] = sum / a[r, r];
                }
            }

            return x;
        }

        public static Matrix operator +(Matrix left, Matrix right)
        {
            CheckSameSize(left, right);
            var result = new Matrix(left.Rows, left.Columns);
            for (var i = 0; i < left.Rows; i++)
            {
                for (var j = 0; j < left.Columns; j++)
                {
                    result.elements[i, j] = left.elements[i, j] + right.elements[i, j];
                }
            }

            return result;
        }

        public static Matrix operator -(Matrix left, Matrix right)
        {
            CheckSameSize(left, right);
            var result = new Matrix(left.Rows, left.Columns);
            for (var i = 0; i < left.Rows; i++)
            {
                for (var j = 0; j < left.Columns; j++)
                {
                    result.elements[i, j] = left.elements[i, j] - right.elements[i, j];
                }
            }

            return result;
        }

        /// <summary>
        /// Both operands must be non-null; otherwise the shape check throws NullReferenceException.
        /// </summary>
        public static Matrix operator *(Matrix left, Matrix right)
        {
            if (left.Columns != right.Rows)
            {
                throw new ArgumentException("Left columns must equal right rows");
            }

            // The result starts as zeros, and each product term is added into it. The i-k-j loop
            // order reads one row of right at a time, and it skips a term whose left entry is
            // zero.
            var result = new Matrix(left.Rows, right.Columns);
            for (var i = 0; i < left.Rows; i++)
            {
                for (var k = 0; k < left.Columns; k++)
                {
                    var lik = left.elements[i, k];
                    if (lik == 0.0)
                    {
                        continue;
                    }

                    for (var j = 0; j < right.Columns; j++)
                    {
                        result.elements[i, j] += lik * right.elements[k, j];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A scalar product needs no size check; every entry is scaled, e.g. 2 × [1 3] gives [2 6].
        /// </summary>
        public static Matrix operator *(Matrix left, double right)
        {
            var result = new Matrix(left.Rows, left.Columns);
            for (var i = 0; i < left.Rows; i++)
            {
                for (var j = 0; j < left.Columns; j++)
                {
                    result.elements[i, j] = left.elements[i, j] * right;
                }
            }

            return result;
        }

        public static Matrix operator *(double left, Matrix right) => right * left;

        public override string ToString()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Columns; j++)
                {
                    if (j > 0)
                    {
                        sb.Append('\t');
                    }

                    // StringBuilder.Append(double) formats with the current culture, so the
                    // decimal separator depends on it; values are tab-separated, one row per line.
                    sb.Append(elements[i, j]);
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }

        private static void CheckSameSize(Matrix left, Matrix right)
        {
            if (left.Rows != right.Rows || left.Columns != right.Columns)
            {
                throw new ArgumentException("Matrices must be the same size");
            }
        }

        /// <summary>
        /// This works on raw arrays so that a and b can be swapped even when their column counts
        /// differ.
        /// </summary>
        private static void SwapRows(double[,] values, int first, int second)
        {
            var columns = values.GetLength(1);
            for (var c = 0; c < columns; c++)
            {
                var tmp = values[first, c];
                values[first, c] = values[second, c];
                values[second, c] = tmp;
            }
        }
    }
}
