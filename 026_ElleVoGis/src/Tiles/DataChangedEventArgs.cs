/*
 * Carries the outcome of a tile data change: the error if one occurred, a cancellation flag, and
 * the tile affected, all set once by the constructor.
 */
namespace ElleVo.Gis.Tiles
{
    public class DataChangedEventArgs<T>
    {
        public DataChangedEventArgs(System.Exception error, bool cancelled, Tile<T> tile)
        {
            Error = error;
            Cancelled = cancelled;
            Tile = tile;
        }

        public System.Exception Error { get; private set; }

        public bool Cancelled { get; private set; }

        public Tile<T> Tile { get; private set; }
    }
}
