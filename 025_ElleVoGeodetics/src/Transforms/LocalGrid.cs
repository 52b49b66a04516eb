using System;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Stores two doubles per node in a flat, row-major array. Nodes that are never set stay NaN,
    /// and any interpolation that touches them yields NaN.
    /// </summary>
    internal class LocalGrid
    {
        /// <summary>
        /// The offset, relative to the starting position of a grid record, of the X component
        /// </summary>
        public const int XOffset = 0;

        /// <summary>
        /// The offset, relative to the starting position of a grid record, of the Y component
        /// </summary>
        public const int YOffset = 1;

        /// <summary>
        /// The number of data points that go into a grid record
        /// </summary>
        public const int EntryLength = 2;

        public LocalGrid(int columns, int rows)
        {
            // At least two columns and two rows are needed because LocalGridTransformation always
            // reads a node together with its +1 neighbour.
            if (columns < 2)
            {
                throw new ArgumentException("Must have at least two columns");
            }
            if (rows < 2)
            {
                throw new ArgumentException("Must have at least two rows");
            }

            Columns = columns;
            Rows = rows;

            // The array holds columns * rows * EntryLength doubles. The int product overflows
            // above roughly 1.07 billion nodes.
            Grid = new double[columns*rows*2];

            // Initialize entire grid to NaN because we don't know yet which points are valid in the input data
            for (int i = 0; i < Grid.Length; i++)
            {
                Grid[i] = Double.NaN;
            }
        }

        /// <summary>
        /// Gets the column count of the grid
        /// </summary>
        public int Columns { get; protected set; }

        /// <summary>
        /// Gets the row count of the grid
        /// </summary>
        public int Rows { get; protected set; }

        /// <summary>
        /// Gets the grid data array
        /// </summary>
        /// <remarks>
        /// <para>The grid array is a flat array. It contains each row sequentially one after the other.
        /// Each pair of values in the array is a local (X,Y) pair for one column and row of the grid</para>
        /// </remarks>
        public double[] Grid { get; protected set; }

        /// <summary>
        /// Computes the index into the grid array for the given column and row
        /// </summary>
        /// <param name="col">The column of the grid</param>
        /// <param name="row">The row of the grid</param>
        /// <returns>The index where the grid data for the given row and column is stored</returns>
        private int ComputeOffset(int col, int row)
        {
            if (col < 0 || col >= Columns)
            {
                throw new ArgumentOutOfRangeException("col");
            }
            if (row < 0 || row >= Rows)
            {
                throw new ArgumentOutOfRangeException("row");
            }

            // Example: with 5 columns, node (col 2, row 3) starts at (2 + 3 * 5) * 2 = 34, and its
            // Y value sits at 35.
            return ((col) + (row) * Columns) * EntryLength;
        }

        /// <summary>
        /// Returns the local grid data for the given X,Y index
        /// </summary>
        /// <param name="x">The column index</param>
        /// <param name="y">The row index</param>
        /// <returns>A local point that contains data for the given point position</returns>
        public System.Windows.Point GetLocalPoint(int x, int y)
        {
            int offset = ComputeOffset(x, y);
            return new System.Windows.Point(Grid[offset], Grid[offset + 1]);
        }

        /// <summary>
        /// Sets the local grid data for the given X,Y position
        /// </summary>
        /// <param name="x">The column index</param>
        /// <param name="y">The row index</param>
        /// <param name="localX">The value of the local X parameter to be set</param>
        /// <param name="localY">The value of the local Y parameter to be set</param>
        public void SetLocalPoint(int x, int y, double localX, double localY)
        {
            int offset = ComputeOffset(x, y);
            Grid[offset] = localX;
            Grid[offset + 1] = localY;
        }
    }
}
