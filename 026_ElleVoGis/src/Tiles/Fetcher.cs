using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BruTile;
using BruTile.Cache;

namespace ElleVo.Gis.Tiles
{
    /// <summary>
    /// Fetches the tiles that a view needs: those already in the memory cache are skipped, those in
    /// the file cache are handed on at once, the others are requested from the tile source. Each
    /// result, or the error that ended its request, is raised through DataChanged.
    /// </summary>
    public class Fetcher<T>
    {
        private readonly ITileSource _tileSource;
        private readonly ITileCache<Tile<T>> _memoryCache;
        private readonly IPersistentCache<byte[]> _fileCache;
        private readonly IFetchStrategy _strategy = new FetchStrategy();
        private readonly HashSet<TileIndex> _inProgress = new HashSet<TileIndex>();
        private readonly object _syncRoot = new object();

        public Fetcher(ITileSource tileSource, ITileCache<Tile<T>> memoryCache, IPersistentCache<byte[]> fileCache = null)
        {
            _tileSource = tileSource ?? throw new ArgumentNullException(nameof(tileSource));
            _memoryCache = memoryCache ?? throw new ArgumentNullException(nameof(memoryCache));
            _fileCache = fileCache;
        }

        public event DataChangedEventHandler<T> DataChanged;

        /// <summary>
        /// Requests the tiles of the extent at the level nearest to the resolution (units per
        /// pixel), with the coarser levels the strategy adds.
        /// </summary>
        public void ViewChanged(Extent extent, double resolution)
        {
            ITileSchema schema = _tileSource.Schema;
            if (schema == null || schema.Resolutions.Count == 0)
            {
                return;
            }

            int level = Utilities.GetNearestLevel(schema.Resolutions, resolution);
            foreach (TileInfo tileInfo in _strategy.GetTilesWanted(schema, extent, level))
            {
                if (_memoryCache.Find(tileInfo.Index) != null)
                {
                    continue;
                }

                lock (_syncRoot)
                {
                    if (!_inProgress.Add(tileInfo.Index))
                    {
                        continue;
                    }
                }

                byte[] cached = _fileCache?.Find(tileInfo.Index);
                if (cached != null)
                {
                    Done(tileInfo, cached, null);
                }
                else
                {
                    _ = FetchAsync(tileInfo);
                }
            }
        }

        private async Task FetchAsync(TileInfo tileInfo)
        {
            try
            {
                byte[] data = await _tileSource.GetTileAsync(tileInfo).ConfigureAwait(false);
                Done(tileInfo, data, null);
            }
            catch (Exception ex)
            {
                Done(tileInfo, null, ex);
            }
        }

        private void Done(TileInfo tileInfo, byte[] data, Exception error)
        {
            lock (_syncRoot)
            {
                _inProgress.Remove(tileInfo.Index);
            }

            DataChanged?.Invoke(this, new DataChangedEventArgs<T>(error, false, new Tile<T> { Info = tileInfo, Data = data }));
        }
    }
}
