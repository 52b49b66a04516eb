/*
 * Holds one tile's schema info, its image of type T, its raw bytes and an animation start value.
 */
using BruTile;

namespace ElleVo.Gis.Tiles
{
    public class Tile<T>
    {
        public TileInfo Info { get; set; }
        public T Image { get; set; }
        public long StartAnimation { get; set; }
        public byte[] Data { get; set; }
    }
}
