/*
 * Defines the tile source kinds, visible only inside this assembly.
 */
namespace ElleVo.Gis.Tiles
{
    /// <summary>
    /// None comes first, so it is the default value.
    /// </summary>
    internal enum TileSource { None, Known, Google, Wmts, MbTiles }
}
