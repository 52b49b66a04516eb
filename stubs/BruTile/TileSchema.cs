// Stand-in for BruTile: TileSchema, a top-left-origin tile matrix per level and the tile index arithmetic over it.
using System;
using System.Collections.Generic;

namespace BruTile
{
    public class TileSchema : ITileSchema
    {
        public TileSchema()
        {
            Resolutions = new SortedDictionary<int, Resolution>();
            Format = "png";
        }

        public string Name { get; set; }
        public string Srs { get; set; }
        public string Format { get; set; }

        /// <summary>
        /// The area that has tiles; a zero-size extent means no limit.
        /// </summary>
        public Extent Extent { get; set; }

        public IDictionary<int, Resolution> Resolutions { get; set; }

        /// <summary>
        /// Column range: floor((minX - left) / tileWidthInUnits) to ceil((maxX - left) / tileWidthInUnits) - 1;
        /// rows count downwards from top in the same way. The extent is first clipped to the
        /// schema extent and the range to the matrix size of the level.
        /// </summary>
        public IEnumerable<TileInfo> GetTileInfos(Extent extent, int level)
        {
            if (!Resolutions.TryGetValue(level, out Resolution resolution))
                throw new ArgumentException($"Level {level} is not in the schema '{Name}'.", nameof(level));

            if (Extent.Width > 0 && Extent.Height > 0)
            {
                if (!Extent.Intersects(extent))
                    yield break;
                extent = Extent.Intersect(extent);
            }

            double tileWorldWidth = resolution.TileWidth * resolution.UnitsPerPixel;
            double tileWorldHeight = resolution.TileHeight * resolution.UnitsPerPixel;
            if (tileWorldWidth <= 0 || tileWorldHeight <= 0)
                yield break;

            long minCol = (long)Math.Floor((extent.MinX - resolution.Left) / tileWorldWidth);
            long maxCol = Math.Max(minCol, (long)Math.Ceiling((extent.MaxX - resolution.Left) / tileWorldWidth) - 1);
            long minRow = (long)Math.Floor((resolution.Top - extent.MaxY) / tileWorldHeight);
            long maxRow = Math.Max(minRow, (long)Math.Ceiling((resolution.Top - extent.MinY) / tileWorldHeight) - 1);

            if (resolution.MatrixWidth > 0)
            {
                minCol = Math.Max(minCol, 0);
                maxCol = Math.Min(maxCol, resolution.MatrixWidth - 1);
            }
            if (resolution.MatrixHeight > 0)
            {
                minRow = Math.Max(minRow, 0);
                maxRow = Math.Min(maxRow, resolution.MatrixHeight - 1);
            }

            for (long row = minRow; row <= maxRow; row++)
            {
                for (long col = minCol; col <= maxCol; col++)
                {
                    double minX = resolution.Left + col * tileWorldWidth;
                    double maxY = resolution.Top - row * tileWorldHeight;
                    yield return new TileInfo
                    {
                        Index = new TileIndex((int)col, (int)row, level),
                        Extent = new Extent(minX, maxY - tileWorldHeight, minX + tileWorldWidth, maxY),
                    };
                }
            }
        }
    }
}
