/*
 * Lists the tiles to fetch for an extent at a given zoom level, together with the tiles for every
 * coarser level. Levels are visited from coarsest to finest, and within each level the tiles
 * nearest the extent's centre come first.
 */
using System.Windows;

using ElleVo.Gis.Core;

using BruTile;

using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Gis.Tiles
{
    internal class FetchStrategy : IFetchStrategy
    {
        public IList<TileInfo> GetTilesWanted(ITileSchema schema, Extent extent, int level)
        {
            double unitsPerPixel = schema.Resolutions[level].UnitsPerPixel;
            IList<TileInfo> tileInfos = new List<TileInfo>();
            // Keeps the resolutions whose units per pixel are at least the requested one, meaning
            // the requested level and all coarser ones, and orders them from the largest units per
            // pixel down.
            foreach (var res in schema.Resolutions.Where(k => unitsPerPixel <= k.Value.UnitsPerPixel).OrderByDescending(x => x.Value.UnitsPerPixel))
            {
                foreach (var tile in SortByPriority(schema.GetTileInfos(extent, res.Key), extent.CenterX, extent.CenterY))
                {
                    // Tiles with a negative row or column are skipped, so the result holds only
                    // non-negative indices.
                    if (tile.Index.Row < 0) continue;
                    if (tile.Index.Col < 0) continue;
                    tileInfos.Add(tile);
                }
            }
            return tileInfos;
        }

        private static IEnumerable<TileInfo> SortByPriority(IEnumerable<TileInfo> tiles, double centerX, double centerY)
        {
            return tiles.OrderBy(t => Distance(centerX, centerY, t.Extent.CenterX, t.Extent.CenterY)); ;
        }

        public static double Distance(double x1, double y1, double x2, double y2)
        {
            return System.Math.Sqrt(System.Math.Pow(x1 - x2, 2) + System.Math.Pow(y1 - y2, 2));
        }
    }
}
