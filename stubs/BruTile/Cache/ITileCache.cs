// Stand-in for BruTile: ITileCache, a store of tiles by tile index.
namespace BruTile.Cache
{
    public interface ITileCache<T>
    {
        /// <summary>
        /// Stores the tile, replacing one already stored under the index.
        /// </summary>
        void Add(TileIndex index, T tile);

        /// <summary>
        /// The stored tile, or default(T) when there is none.
        /// </summary>
        T Find(TileIndex index);
    }
}
