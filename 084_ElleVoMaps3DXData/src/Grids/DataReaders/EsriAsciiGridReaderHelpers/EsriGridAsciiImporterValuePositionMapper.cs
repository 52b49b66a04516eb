/*
 * Tracks the row and column of the current value in a row-major ESRI grid and maps them to a
 * cell-centre position. X grows by one cell per column from the origin, and Y shrinks by one cell
 * per row because row 0 is the top. Callers call Current to read a position, then Next to advance.
 */
using System;
using System.Windows;

namespace ElleVo.Maps3DX.Data.Grids.DataReaders.EsriAsciiGridReaderHelpers
{
    internal class EsriGridAsciiImporterValuePositionMapper
    {
        private readonly double xOrigin;
        private readonly double yOrigin;
        private readonly double cellSize;
        private readonly int nCols;
        private readonly int nRows;

        public int CurrentRow { get; private set; }

        public int CurrentColumn { get; private set; }

        public EsriGridAsciiImporterValuePositionMapper(int nCols, int nRows, double cellSize, double xOrigin, double yOrigin)
        {
            // Rejects a negative product of columns and rows.
            if ((nCols * nRows) < 0)
            {
                throw new ArgumentException();
            }

            this.nCols = nCols;
            this.nRows = nRows;
            this.cellSize = cellSize;
            this.xOrigin = xOrigin;
            this.yOrigin = yOrigin;
        }

        public Point Current()
        {
            // For example, origin (5, 25), cell size 10 and row 1, column 2 give the point (25,
            // 15).
            return new Point
            {
                X = this.xOrigin + (CurrentColumn * this.cellSize),
                Y = this.yOrigin - (CurrentRow * this.cellSize),
            };
        }

        /// <summary>
        /// Advances row-major: with 3 columns, after column 2 the position wraps to column 0 of the
        /// next row.
        /// </summary>
        public void Next()
        {
            CurrentColumn++;
            if (CurrentColumn < this.nCols)
            {
                return;
            }

            CurrentColumn = 0;
            CurrentRow++;
        }
    }
}
