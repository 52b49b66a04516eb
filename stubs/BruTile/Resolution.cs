// Stand-in for BruTile: Resolution, one zoom level of a tile schema (units per pixel, tile size, matrix origin and size).
namespace BruTile
{
    public struct Resolution
    {
        /// <summary>
        /// left/top give the world position of the top-left corner of tile (0, 0) at this level;
        /// matrixWidth/matrixHeight limit the tile columns/rows (0 means unlimited).
        /// </summary>
        public Resolution(int level, double unitsPerPixel, int tileWidth = 256, int tileHeight = 256,
            double left = 0, double top = 0, long matrixWidth = 0, long matrixHeight = 0, double scaleDenominator = 0)
        {
            Level = level;
            UnitsPerPixel = unitsPerPixel;
            TileWidth = tileWidth;
            TileHeight = tileHeight;
            Left = left;
            Top = top;
            MatrixWidth = matrixWidth;
            MatrixHeight = matrixHeight;
            ScaleDenominator = scaleDenominator;
        }

        public int Level { get; }
        public double UnitsPerPixel { get; }
        public int TileWidth { get; }
        public int TileHeight { get; }
        public double Left { get; }
        public double Top { get; }
        public long MatrixWidth { get; }
        public long MatrixHeight { get; }
        public double ScaleDenominator { get; }
    }
}
