/*
 * Builds tile locations. NormalizeTerrainSource turns a terrain info path into a base that ends in
 * a slash, and GetTileSource appends a level_x_y.terrain_tile name to that base.
 */
using System;
using System.Globalization;

namespace ElleVo.Maps3DX.Data.Terrains
{
    public static class TerrainUtilities
    {
        public static string NormalizeTerrainSource(string source)
        {
            // The match ignores case, so "maps/terrainInfo.JSON" becomes "maps/"; a base that
            // already ends in either slash is left as it is.
            if (source.EndsWith("TerrainInfo.json", StringComparison.OrdinalIgnoreCase))
            {
                source = source.Substring(0, source.Length - "TerrainInfo.json".Length);
            }

            if (!source.EndsWith("/")
                && !source.EndsWith("\\"))
            {
                source = source + "/";
            }

            return source;
        }

        public static string GetTileSource(string terrainSource, int level, int tileX, int tileY)
        {
            if (terrainSource == null) throw new ArgumentException("TerrainSource parameter cannot be null");
            // Invariant formatting gives "3_5_7.terrain_tile" for level 3, tile 5, 7 under any
            // culture.
            return terrainSource + level.ToString(NumberFormatInfo.InvariantInfo) + "_" + tileX.ToString(NumberFormatInfo.InvariantInfo) + "_" + tileY.ToString(NumberFormatInfo.InvariantInfo) + ".terrain_tile";
        }
    }
}
