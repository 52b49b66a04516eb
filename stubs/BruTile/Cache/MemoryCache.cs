// Stand-in for BruTile: MemoryCache, an in-memory tile cache that drops the least recently used tiles when it grows too big.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BruTile.Cache
{
    public class MemoryCache<T> : ITileCache<T>
    {
        private readonly Dictionary<TileIndex, T> _tiles = new Dictionary<TileIndex, T>();
        private readonly Dictionary<TileIndex, long> _touched = new Dictionary<TileIndex, long>();
        private readonly object _syncRoot = new object();
        private long _clock;

        /// <summary>
        /// When more than maxTiles are held, the least recently added or found tiles are removed
        /// until minTiles remain.
        /// </summary>
        public MemoryCache(int minTiles = 50, int maxTiles = 100)
        {
            if (minTiles < 0)
                throw new ArgumentOutOfRangeException(nameof(minTiles));
            // Equal minTiles and maxTiles pass this check in this stub, unlike BruTile, which
            // throws an ArgumentException unless minTiles is smaller than maxTiles.
            if (maxTiles < minTiles)
                throw new ArgumentException("maxTiles must not be smaller than minTiles.", nameof(maxTiles));
            MinTiles = minTiles;
            MaxTiles = maxTiles;
        }

        private int MinTiles { get; }
        private int MaxTiles { get; }

        public void Add(TileIndex index, T tile)
        {
            lock (_syncRoot)
            {
                _tiles[index] = tile;
                _touched[index] = ++_clock;
                if (_tiles.Count > MaxTiles)
                    CleanUp();
            }
        }

        public T Find(TileIndex index)
        {
            lock (_syncRoot)
            {
                if (!_tiles.TryGetValue(index, out T tile))
                    return default;
                _touched[index] = ++_clock;
                return tile;
            }
        }

        private void CleanUp()
        {
            foreach (TileIndex index in _touched.OrderBy(p => p.Value).Take(_tiles.Count - MinTiles).Select(p => p.Key).ToList())
                RemoveTile(index);
        }

        private void RemoveTile(TileIndex index)
        {
            if (_tiles.TryGetValue(index, out T tile))
            {
                (tile as IDisposable)?.Dispose();
                _tiles.Remove(index);
                _touched.Remove(index);
            }
        }
    }
}
