/*
 * Defines the contract that chooses which BruTile tiles to fetch for a schema, an extent and a
 * level.
 */
using System.Collections.Generic;
using BruTile;

namespace ElleVo.Gis.Tiles
{
    interface IFetchStrategy
    {
        IList<TileInfo> GetTilesWanted(ITileSchema schema, Extent extent, int level);
    }
}
