// Stand-in for BruTile: GlobalSphericalMercator, the web-mercator tile schema (EPSG:3857, 256 px tiles, origin at the top-left corner of the world).
using System;

namespace BruTile.Predefined
{
    public class GlobalSphericalMercator : TileSchema
    {
        /// <summary>
        /// Half the world width in metres: pi * 6378137.
        /// </summary>
        internal const double ScaleFactor = 20037508.342789;

        /// <summary>
        /// Units per pixel of level 0: the world width over one 256 pixel tile.
        /// </summary>
        internal const double Level0UnitsPerPixel = 156543.03392804097;

        private const int TileSize = 256;

        /// <summary>
        /// Levels minZoomLevel..maxZoomLevel, level z having 156543.03392804097 / 2^z metres per
        /// pixel, 2^z x 2^z tiles, tile (0, 0) at the top-left corner (-20037508.342789, 20037508.342789).
        /// </summary>
        public GlobalSphericalMercator(string format = "png", int minZoomLevel = 0, int maxZoomLevel = 19, string name = null)
        {
            if (minZoomLevel < 0 || maxZoomLevel < minZoomLevel)
                throw new ArgumentException("Invalid zoom level range.");

            Name = name ?? "GlobalSphericalMercator";
            Format = format;
            Srs = "EPSG:3857";
            Extent = new Extent(-ScaleFactor, -ScaleFactor, ScaleFactor, ScaleFactor);
            for (int level = minZoomLevel; level <= maxZoomLevel; level++)
            {
                long matrixSize = 1L << level;
                Resolutions[level] = new Resolution(level, Level0UnitsPerPixel / matrixSize, TileSize, TileSize,
                    -ScaleFactor, ScaleFactor, matrixSize, matrixSize);
            }
        }
    }
}
