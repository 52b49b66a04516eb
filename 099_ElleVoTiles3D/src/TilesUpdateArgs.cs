using System.Collections.Generic;

namespace ElleVo.Tiles3D
{
    /// <summary>
    /// One change notice from the tiles service: the tile sets added, changed and removed.
    /// </summary>
    public class TilesUpdateArgs
    {
        public TilesUpdateArgs(IEnumerable<TileSet> added, IEnumerable<TileSet> modified, IEnumerable<TileSet> removed)
        {
            Added = new List<TileSet>(added);
            Modified = new List<TileSet>(modified);
            Removed = new List<TileSet>(removed);
        }

        public IReadOnlyList<TileSet> Added { get; }

        public IReadOnlyList<TileSet> Modified { get; }

        public IReadOnlyList<TileSet> Removed { get; }
    }
}
