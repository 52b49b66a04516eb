using System;
using System.Windows;

namespace ElleVo.Surface.SqlSurface.Models
{
    /// <summary>
    /// Walks grid positions in Esri text order from the top left cell center, moving right then
    /// down.
    /// </summary>
    internal class ValuePositionMapper
    {
        private readonly double xOrigin;
        private readonly double yOrigin;
        private readonly double cellSize;
        private readonly int nCols;
        private readonly int nRows;

        private int currentRow;
        private int currentColumn = 0;

        /// <summary>
        /// Origins must already be cell centers of the top left cell; no half-cell shift is applied
        /// here.
        /// </summary>
        public ValuePositionMapper(int nCols, int nRows, double cellSize, double xOrigin, double yOrigin)
        {
            if (nCols <= 0)
            {
                throw new ArgumentException("Invalid column count");
            }

            if (nRows <= 0)
            {
                throw new ArgumentException("Invalid row count");
            }

            this.nCols = nCols;
            this.nRows = nRows;
            this.cellSize = cellSize;
            this.xOrigin = xOrigin;
            this.yOrigin = yOrigin;
        }

        public Point Current()
        {
            // Esri ascii text starts in the top left of the grid and works it's way
            // down and to the right. If the grid origin is a corner position then
            // we have to add 1/2 cellSize to the X and Y origins to have the point
            // position be the cell center.

            return new Point
            {
                X = xOrigin + currentColumn * cellSize,
                Y = yOrigin - currentRow * cellSize
            };
        }

        public void Next()
        {
            // Advance to the next column. When we reach the end of the row
            // then move to next row and reset the column counter.

            currentColumn++;
            // Rows are not bounded, so calling Next past the last cell keeps producing positions
            // below the grid.
            if (currentColumn < nCols)
            {
                return;
            }

            currentColumn = 0;
            currentRow++;
        }
    }
}
