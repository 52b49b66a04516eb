using System;
using System.Collections.Generic;

namespace ElleVo.Maps
{
    /// <summary>
    /// Counts points per cell of a hexagonal grid, to thin out dense symbols: only the first point
    /// to land in a cell needs drawing. Hexagons tile without the corner bias of square cells, so
    /// the kept points are spread more evenly.
    /// </summary>
    /// <remarks>
    /// The cells are pointy-topped hexagons whose centres lie cellSize apart, with one centre at
    /// the origin. Cells are addressed by axial coordinates (q, r).
    /// </remarks>
    public class HexGrid
    {
        private static readonly double Sqrt3 = Math.Sqrt(3.0);

        private readonly Dictionary<(long Q, long R), int> counts = new Dictionary<(long Q, long R), int>();
        private readonly double radius;

        /// <param name="cellSize">The distance between the centres of neighbouring cells; must be
        /// above zero.</param>
        public HexGrid(double cellSize)
        {
            if (!(cellSize > 0) || double.IsInfinity(cellSize))
                throw new ArgumentOutOfRangeException(nameof(cellSize), cellSize, "The cell size must be a positive number.");

            CellSize = cellSize;
            // Neighbouring centres of pointy-topped hexagons are sqrt(3) circumradii apart.
            radius = cellSize / Sqrt3;
        }

        public double CellSize { get; }

        /// <summary>
        /// Adds a point and returns how many points its cell now holds, this one included, so 1
        /// means the point is the first in its cell.
        /// </summary>
        public int Add(double x, double y)
        {
            var cell = GetCell(x, y);
            counts.TryGetValue(cell, out var count);
            counts[cell] = ++count;
            return count;
        }

        /// <summary>
        /// The axial coordinates of the hexagon that holds the point.
        /// </summary>
        public (long Q, long R) GetCell(double x, double y)
        {
            // Fractional axial coordinates, then rounding in cube coordinates (q + r + s = 0)
            // picks the nearest hexagon centre.
            var q = (Sqrt3 / 3.0 * x - y / 3.0) / radius;
            var r = (2.0 / 3.0 * y) / radius;
            var s = -q - r;

            var rq = Math.Round(q);
            var rr = Math.Round(r);
            var rs = Math.Round(s);

            var dq = Math.Abs(rq - q);
            var dr = Math.Abs(rr - r);
            var ds = Math.Abs(rs - s);

            // The coordinate that moved most by rounding is rebuilt from the other two.
            if (dq > dr && dq > ds)
                rq = -rr - rs;
            else if (dr > ds)
                rr = -rq - rs;

            return ((long)rq, (long)rr);
        }
    }
}
