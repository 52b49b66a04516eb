/*
 * Builds a quadtree of elevation tiles over a Terrain's height grid, entirely within the
 * constructor. A tile creates four children at Level + 1 with doubled indices until Level + 1
 * reaches Terrain.Levels. Childless tiles scan their own samples through the indexer to find the
 * height range, skipping NaN. Parents take the box that encloses their children's boxes, so every
 * box is known when the root returns. The indexer maps tile-local samples to grid cells with a
 * stride that halves at each deeper level.
 */
namespace ElleVo.Maps3D.Lib3D.Elevation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media.Media3D;

    using ElleVo.Maps3D.Lib3D.Core;

    public class Tile : IEnumerable<Tile>
    {
        public Tile(Terrain terrain, int level, int x, int y)
        {
            Terrain = terrain;
            Level = level;
            X = x;
            Y = y;

            var childrenLevel = Level + 1;
            if (childrenLevel < terrain.Levels)
            {
                if (level == 2)
                {
                    // At level 2 the four subtrees are built in parallel; AsOrdered keeps the input
                    // order, so results[0..3] match the offsets listed.
                    var results =
                        new[]
                        {
                            new Tuple<int, int>(0, 0), new Tuple<int, int>(1, 0), new Tuple<int, int>(0, 1),
                            new Tuple<int, int>(1, 1)
                        }.AsParallel().AsOrdered().Select(t => new Tile(Terrain, childrenLevel, x * 2 + t.Item1, y * 2 + t.Item2))
                            .ToArray();
                    
                    Child00 = results[0];
                    Child10 = results[1];
                    Child01 = results[2];
                    Child11 = results[3];
                }
                else
                {
                    Child00 = new Tile(Terrain, childrenLevel, x * 2, y * 2);
                    Child10 = new Tile(Terrain, childrenLevel, x * 2 + 1, y * 2);
                    Child01 = new Tile(Terrain, childrenLevel, x * 2, y * 2 + 1);
                    Child11 = new Tile(Terrain, childrenLevel, x * 2 + 1, y * 2 + 1);
                }
            }

            // Children were built first, so their boxes already exist and this box simply encloses
            // them.
            if (HasChildren)
            {
                BoundingBox =
                    new BoundingBox(
                        ChildBoundingBoxMinMax(isMax: false, getBoxValue: b => b.MinX),
                        ChildBoundingBoxMinMax(isMax: true, getBoxValue: b => b.MaxX),
                        ChildBoundingBoxMinMax(isMax: false, getBoxValue: b => b.MinY),
                        ChildBoundingBoxMinMax(isMax: true, getBoxValue: b => b.MaxY),
                        ChildBoundingBoxMinMax(isMax: false, getBoxValue: b => b.MinZ),
                        ChildBoundingBoxMinMax(isMax: true, getBoxValue: b => b.MaxZ));
                return;
            }

            var minZ = double.MaxValue;
            var maxZ = double.MinValue;
            // The bounds are inclusive, so each side has TileSize + 1 samples and the edge samples
            // are shared with the neighbouring tile.
            for (var dy = 0; dy <= Terrain.TileSize; dy++)
            {
                for (var dx = 0; dx <= Terrain.TileSize; dx++)
                {
                    var z = this[dx, dy].Z;
                    if (double.IsNaN(z))
                        continue;
                    if (minZ > z)
                        minZ = z;
                    if (maxZ < z)
                        maxZ = z;
                }
            }

            // X and Y come from the tile index at full grid resolution, which matches tiles at the
            // last level where the stride is 1. A tile with no valid heights keeps the starting
            // sentinels and gets NaN for Z.
            BoundingBox =
                new BoundingBox(
                    Terrain.Grid.MinX + Terrain.Grid.CellSizeX * x * Terrain.TileSize,
                    Terrain.Grid.MinX + Terrain.Grid.CellSizeX * (x + 1) * Terrain.TileSize,
                    Terrain.Grid.MinY + Terrain.Grid.CellSizeY * y * Terrain.TileSize,
                    Terrain.Grid.MinY + Terrain.Grid.CellSizeY * (y + 1) * Terrain.TileSize,
                    minZ == double.MaxValue ? double.NaN : minZ,
                    maxZ == double.MinValue ? double.NaN : maxZ);
        }

        public Terrain Terrain { get; private set; }

        public int Level { get; private set; }

        public int X { get; private set; }

        public int Y { get; private set; }

        public BoundingBox BoundingBox { get; private set; }

        public Tile Child00 { get; private set; }

        public Tile Child10 { get; private set; }

        public Tile Child01 { get; private set; }

        public Tile Child11 { get; private set; }

        /// <summary>
        /// All four children are assigned together, so checking one is enough.
        /// </summary>
        public bool HasChildren => Child00 != null;

        public Point3D this[int pointX, int pointY]
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            get
            {
                // The stride is 2^(Levels - Level - 1). Example: Levels 4, Level 1, TileSize 16, X
                // 1, pointX 3 gives (16 + 3) << 2 = cell 76.
                var bitShift = Terrain.Levels - Level - 1;
                var cellX = (X * Terrain.TileSize + pointX) << bitShift;
                var cellY = (Y * Terrain.TileSize + pointY) << bitShift;
                // Cells outside the grid still get an X/Y position, but their height is NaN, which
                // the leaf scan skips.
                var value = cellX < Terrain.Grid.CellCountX && cellY < Terrain.Grid.CellCountY
                                ? Terrain.Grid[cellX, cellY]
                                : double.NaN;

                return new Point3D(
                    Terrain.Grid.MinX + cellX * Terrain.Grid.CellSizeX, 
                    Terrain.Grid.MinY + cellY * Terrain.Grid.CellSizeY, 
                    value);
            }
        }

        /// <summary>
        /// Yields the children in the order 00, 10, 01, 11, or nothing for a leaf.
        /// ChildBoundingBoxMinMax relies on this through Select.
        /// </summary>
        public IEnumerator<Tile> GetEnumerator()
        {
            if (!HasChildren)
                yield break;
            
            yield return Child00;
            yield return Child10;
            yield return Child01;
            yield return Child11;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// NaN values are swapped for a sentinel that never wins the comparison. If only sentinels
        /// remain, the result turns back into NaN. Example: MinZ values {NaN, 5, 3, NaN} become
        /// {Max, 5, 3, Max}, which gives 3.
        /// </summary>
        private double ChildBoundingBoxMinMax(bool isMax, Func<BoundingBox, double> getBoxValue)
        {
            var children =
                this.Select(child => Lib3DUtilities.NaNReplace(getBoxValue(child.BoundingBox), isMax ? double.MinValue : double.MaxValue)).ToArray();
            var result = isMax ? children.Max() : children.Min();

            if (result == double.MinValue || result == double.MaxValue)
                return double.NaN;

            return result;
        }
    }
}
