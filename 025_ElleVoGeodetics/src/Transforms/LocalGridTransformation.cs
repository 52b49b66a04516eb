using System;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Bilinearly interpolates the X and Y values stored in a LocalGrid at fractional grid indices.
    /// </summary>
    internal class LocalGridTransformation
    {
        private readonly LocalGrid localGrid;

        public LocalGridTransformation(LocalGrid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException();
            }

            this.localGrid = grid;
        }

        /// <summary>
        /// Transforms the given lattice point in the given localized grid by returning the Local X Y values of this lattice point.
        /// </summary>
        /// <param name="localX">The local X coordinate</param>
        /// <param name="localY">The local Y coordinate</param>
        /// <returns>The Local (X,Y) values paired with the lattice point</returns>
        public System.Windows.Point Transform(double localX, double localY)
        {
            // The starting cell is clamped to [0, n-2] so its +1 neighbour always exists.
            // Positions outside the grid are extrapolated from the edge cell instead of being
            // rejected.
            int xEnd = localGrid.Columns - 2;
            int yEnd = localGrid.Rows - 2;

            // The (int) cast truncates toward zero, so -0.5 and 0.5 both give cell 0.
            int colStart = Math.Max(Math.Min((int)localX, xEnd), 0);
            int rowStart = Math.Max(Math.Min((int)localY, yEnd), 0);

            int row1Start = ((colStart) + (rowStart) * localGrid.Columns) * LocalGrid.EntryLength;
            // The next row starts Columns nodes later, which is 2 * Columns doubles.
            int row2Start = row1Start + 2 * localGrid.Columns;

            int row1Start1 = row1Start + 2;
            int row2Start1 = row2Start + 2;

            // Interpolates along X in both rows, then along Y between the two results. Example: at
            // localX 1.25 between values 10 and 14, the result is 11.
            double r1x1 = LinearInterpolation(colStart, localGrid.Grid[row1Start], colStart + 1, localGrid.Grid[row1Start1], localX);
            double r1y1 = LinearInterpolation(colStart, localGrid.Grid[row1Start + LocalGrid.YOffset], colStart + 1, localGrid.Grid[row1Start1 + LocalGrid.YOffset], localX);
            double r2x1 = LinearInterpolation(colStart, localGrid.Grid[row2Start], colStart + 1, localGrid.Grid[row2Start1], localX);
            double r2y1 = LinearInterpolation(colStart, localGrid.Grid[row2Start + LocalGrid.YOffset], colStart + 1, localGrid.Grid[row2Start1 + LocalGrid.YOffset], localX);

            double icx1 = LinearInterpolation(rowStart, r1x1, rowStart + 1, r2x1, localY);
            double icy1 = LinearInterpolation(rowStart, r1y1, rowStart + 1, r2y1, localY);

            return new System.Windows.Point(icx1, icy1);
        }

        /// <summary>
        /// Provides a linear interpolation between two points
        /// </summary>
        /// <param name="x1">The X value of the first point</param>
        /// <param name="y1">The Y value of the first point</param>
        /// <param name="x2">The X value of the second point</param>
        /// <param name="y2">The Y value of the second point</param>
        /// <param name="x">That X value to interpolate to</param>
        /// <returns>The value indicated by the slope described by the two points at the given X value</returns>
        private static double LinearInterpolation(double x1, double y1, double x2, double y2, double x)
        {
            // Transform always passes x2 - x1 = 1, so this never divides by zero there.
            return (y1 + (y2 - y1) / (x2 - x1) * (x - x1));
        }
    }
}
