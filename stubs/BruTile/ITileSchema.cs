// Stand-in for BruTile: ITileSchema, the levels and tile layout of a tile source.
using System.Collections.Generic;

namespace BruTile
{
    public interface ITileSchema
    {
        /// <summary>
        /// Spatial reference of the schema units, e.g. "EPSG:3857".
        /// </summary>
        string Srs { get; }

        /// <summary>
        /// Image format of the tiles, e.g. "png", "jpg" or "image/png".
        /// </summary>
        string Format { get; }

        /// <summary>
        /// The zoom levels by level number.
        /// </summary>
        IDictionary<int, Resolution> Resolutions { get; }

        /// <summary>
        /// The tiles of the given level that cover the extent, row by row.
        /// </summary>
        IEnumerable<TileInfo> GetTileInfos(Extent extent, int level);
    }
}
