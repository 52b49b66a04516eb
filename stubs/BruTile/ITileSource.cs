// Stand-in for BruTile: ITileSource, a schema plus the way to get the bytes of one tile.
using System.Threading.Tasks;

namespace BruTile
{
    public interface ITileSource
    {
        ITileSchema Schema { get; }

        /// <summary>
        /// The encoded image of the tile, or null when the source has none.
        /// </summary>
        Task<byte[]> GetTileAsync(TileInfo tileInfo);
    }
}
