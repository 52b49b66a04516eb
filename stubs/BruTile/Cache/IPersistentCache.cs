// Stand-in for BruTile: IPersistentCache, a tile cache that outlives the program (the type of HttpTileSource's cache argument).
namespace BruTile.Cache
{
    public interface IPersistentCache<T> : ITileCache<T>
    {
    }
}
