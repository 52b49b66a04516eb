using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Terrains;

namespace ElleVo.Maps3DX.Terrains
{
    /// <summary>
    /// Process-wide tile loader. It keeps an in-memory cache of up to MaxTilesInMemory tiles, runs
    /// two threads that fetch queued tiles, and runs one thread that hands the finished tiles to
    /// their requesters on the UI thread in batches.
    /// </summary>
    public class TerrainTileDownloader : IDisposable
    {
        /// <summary>
        /// Gets instance of the terrain tile downloader
        /// </summary>
        public static TerrainTileDownloader Instance { get; } = new TerrainTileDownloader();

        /// <summary>
        /// Maximum number of entries for data cache instance to hold in memory
        /// </summary>
        private const int MaxTilesInMemory = 1000;

        /// <summary>
        /// Number of download threads at any given time.  
        /// </summary>
        private const int NumberOfDownloadThreads = 2;

        /// <summary>
        /// Set by Dispose and read by the worker loops without a lock, so a worker can run one more
        /// pass after disposal.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Cache for raw loaded terrain tiles
        /// </summary>
        private readonly Dictionary<string, CacheItem> cache = new Dictionary<string, CacheItem>(MaxTilesInMemory + 10);

        /// <summary>
        /// Queue of tiles to download
        /// </summary>
        private readonly Queue<DownloadQueueItem> downloadQueue = new Queue<DownloadQueueItem>();

        /// <summary>
        /// Used to wait for new download data to arrive
        /// </summary>
        private readonly EventWaitHandle dataWaitingForDownloadEventWaitHandle = new EventWaitHandle(false,
            EventResetMode.ManualReset);

        /// <summary>
        /// Contains terrain data that have been downloaded but not sent back to requester yet
        /// </summary>
        private readonly List<KeyValuePair<DownloadQueueItem, TerrainTileData>> pendingDownloadResults =
            new List<KeyValuePair<DownloadQueueItem, TerrainTileData>>();

        /// <summary>
        /// Used to signal that pending downloads are waiting to be sent back to the requester.
        /// 
        /// NOTE: We need to make sure all pending results are committed to the loaded tiles at the same time
        /// so changes of tiles visible at any given time remain smooth and don't cause multiple
        /// rebalancing of the tiles. 
        /// </summary>
        private readonly EventWaitHandle pendingDownloadResultsWaitingEventWaitHandle = new EventWaitHandle(false,
            EventResetMode.ManualReset);

        /// <summary>
        /// Synchronization object for thread changing operations
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// The threads are background threads, so they never keep the process alive; they start as
        /// soon as Instance is first touched.
        /// </summary>
        private TerrainTileDownloader()
        {
            for (var i = 0; i < NumberOfDownloadThreads; ++i)
            {
                new Thread(DownloadWorker) { IsBackground = true }.Start();
            }

            new Thread(ProcessPendingDownloadResultsWorker) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Checks if requested terrain tile can be loaded from the cache and returns it if it is. 
        /// If it is not in the cache then asynchronously downloads it and invokes result callback when it is done with the result. 
        /// </summary>
        /// <param name="source">Source of the file where tile is located</param>
        /// <returns>Loaded tile or null</returns>
        public TerrainTileData GetTileFromCache(string source)
        {
            // A null requester means nothing is queued, so this only looks in the cache.
            return GetTileFromCacheOrScheduleDownload(source, null, -1);
        }

        /// <summary>
        /// Checks if requested terrain tile can be loaded from the cache and returns it if it is. 
        /// If it is not in the cache then asynchronously downloads it and invokes result callback when it is done with the result. 
        /// </summary>
        /// <param name="source">Source of the file where tile is located</param>
        /// <param name="requester">Class requesting tile data to be loaded</param>
        /// <param name="requesterTileIndex">Index of this tile in the tile model data tile array</param>
        /// <returns>Loaded tile or null</returns>
        public TerrainTileData GetTileFromCacheOrScheduleDownload(string source, TerrainTileModel requester,
            int requesterTileIndex)
        {
            lock (syncRoot)
            {
                if (cache.TryGetValue(source, out var existingItem))
                {
                    // Refreshing the time here keeps tiles that are still in use out of the next
                    // eviction.
                    existingItem.LastRequestTime = DateTime.UtcNow;
                    return existingItem.TileData;
                }

                // A tile that is already queued is queued again, and fetching it twice is allowed;
                // the later result simply overwrites the cache entry.
                if (requester != null)
                {
                    downloadQueue.Enqueue(new DownloadQueueItem(source, requester, requesterTileIndex));
                    // The manual-reset event stays set until a worker finds the queue empty, so
                    // one Set can wake both workers.
                    dataWaitingForDownloadEventWaitHandle.Set();
                }

                return null;
            }
        }

        /// <summary>
        /// Checks if requested terrain tile can be loaded from the cache and returns it if it is. 
        /// If it is not in the cache then downloads it immediately and returns the loaded result.
        /// </summary>
        /// <param name="source">Source of the file where tile is located</param>
        /// <returns>Loaded tile</returns>
        public TerrainTileData GetTileFromCacheOrDownloadImmediately(string source)
        {
            var tile = GetTileFromCache(source);
            if (tile != null)
            {
                return tile;
            }

            try
            {
                // The download runs outside the lock so other callers are not held up by slow IO.
                tile = new TerrainTileData(DownloadTile(source));

                lock (syncRoot)
                {
                    cache[source] = new CacheItem(tile);
                    RemoveOldCacheEntriesNotSynchronized();
                }

                return tile;
            }
            catch (Exception e) when (Maps3DXDataUtilities.IsCommonMaps3DXException(e))
            {
                // Only failures that IsCommonMaps3DXException recognises are wrapped as
                // IOException; any other exception passes through unchanged.
                throw new IOException("Unable to load tile", e);
            }
        }

        #region Private methods

        /// <summary>
        /// Worker for processing files in download queue
        /// </summary>
        private void DownloadWorker()
        {
            while (!isDisposed)
            {
                // The 10 second timeout lets the loop notice isDisposed even when no work ever
                // arrives.
                dataWaitingForDownloadEventWaitHandle.WaitOne(10 * 1000);
                DownloadQueueItem toDownload;
                lock (syncRoot)
                {
                    if (!downloadQueue.Any())
                    {
                        // The event is reset under the lock, so a concurrent Enqueue followed by
                        // Set cannot be lost between this check and the reset.
                        dataWaitingForDownloadEventWaitHandle.Reset();
                        continue;
                    }

                    toDownload = downloadQueue.Dequeue();
                }

                // Items whose requester no longer needs sub-tiles are dropped before any IO is
                // done.
                if (!toDownload.Requester.CheckSubTilesStillNeeded())
                {
                    continue;
                }

                TerrainTile rawTile;
                try
                {
                    rawTile = DownloadTile(toDownload.Source);
                }
                catch (Exception e) when (Maps3DXDataUtilities.IsCommonMaps3DXException(e))
                {
                    rawTile = null;
                }

                // A failed download is not cached and the requester is not told, so the tile is
                // fetched again the next time it is asked for.
                if (rawTile == null)
                {
                    continue;
                }

                lock (syncRoot)
                {
                    var tileData = new TerrainTileData(rawTile);
                    cache[toDownload.Source] = new CacheItem(tileData);
                    RemoveOldCacheEntriesNotSynchronized();

                    pendingDownloadResults.Add(new KeyValuePair<DownloadQueueItem, TerrainTileData>(toDownload,
                        tileData));
                    pendingDownloadResultsWaitingEventWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Removes old cached entries that has not been used in the while to make space
        /// for new cache entries.   
        /// </summary>
        private void RemoveOldCacheEntriesNotSynchronized()
        {
            // Eviction starts only once the cache holds more than 1000 tiles, and then it drops
            // the 800 least recently requested. For example, 1001 entries shrink to 201, so
            // eviction runs seldom but in large steps.
            if (cache.Count > MaxTilesInMemory)
            {
                // The keys are copied into an array before any are removed, because a dictionary
                // cannot be changed while it is being enumerated.
                foreach (var key in cache.Keys.Select(s => new KeyValuePair<string, DateTime>(s, cache[s].LastRequestTime))
                       .OrderBy(st => st.Value).Select(st => st.Key).Take(MaxTilesInMemory - 200).ToArray())
                {
                    cache.Remove(key);
                }
            }
        }

        /// <summary>
        /// This worker is responsible for sending loaded terrain data back to 
        /// requesters. It batches it up to inform them at the same time. 
        /// </summary>
        private void ProcessPendingDownloadResultsWorker()
        {
            var previousSessionStartTime = DateTime.UtcNow;

            while (!isDisposed)
            {
                pendingDownloadResultsWaitingEventWaitHandle.WaitOne(10 * 1000);
                // Abs guards against the clock stepping backwards. Deliveries start at least 500
                // ms apart: if only 120 ms have passed, the thread sleeps 380 ms so that more
                // results can build up into one batch.
                var timeSpan = Math.Abs((DateTime.UtcNow - previousSessionStartTime).TotalMilliseconds);
                if (timeSpan < 500)
                {
                    Thread.Sleep(500 - (int)timeSpan);
                }

                previousSessionStartTime = DateTime.UtcNow;

                KeyValuePair<DownloadQueueItem, TerrainTileData>[] pendingData;

                lock (syncRoot)
                {
                    // The list is copied and cleared under the lock, so results that arrive later
                    // wait for the next batch instead of being lost.
                    pendingData = pendingDownloadResults.ToArray();
                    pendingDownloadResults.Clear();
                    pendingDownloadResultsWaitingEventWaitHandle.Reset();
                }

                // Coarser levels are delivered first, because a lower Level number means more
                // detail; this keeps a parent in place before its finer children arrive in the
                // same batch.
                pendingData = pendingData.Where(d => d.Key.Requester.CheckSubTilesStillNeeded())
                    .OrderBy(d => d.Key.Requester.TileData.Level).ToArray();

                if (pendingData.Any())
                {
                    // Invoke blocks this thread until the UI thread has applied the whole batch.
                    // If there is no Application or Dispatcher, the batch is dropped without
                    // notice.
                    Application.Current?.Dispatcher?.Invoke(() =>
                    {
                        foreach (var d in pendingData)
                        {
                            // Provide downloaded tile to requester
                            d.Key.Requester.TileReceived(d.Key.RequesterTileIndex, d.Value);
                        }
                    });
                }
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Downloads terrain tile at the specified source
        /// </summary>
        /// <param name="source">Source of the file containing tile to download</param>
        public static TerrainTile DownloadTile(string source)
        {
            var uri = new Uri(source);
            // Both file paths and file URIs load from disk; any other scheme is read as a stream
            // through WebClient.
            if (uri.IsFile)
            {
                return TerrainTile.Load(uri.LocalPath);
            }

            var webClient = new WebClient();
            using (var stream = webClient.OpenRead(uri))
            {
                return TerrainTile.Deserialize(stream);
            }
        }

        #endregion

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // The flag is set before the lock is taken, and the workers only stop on their next
            // wait timeout, which can take up to 10 seconds; the event handles are not closed
            // here.
            isDisposed = true;

            lock (syncRoot)
            {
                cache.Clear();
                downloadQueue.Clear();
            }
        }

        private class CacheItem
        {
            public CacheItem(TerrainTileData tileData)
            {
                LastRequestTime = DateTime.UtcNow;
                TileData = tileData;
            }
            /// <summary>
            /// Last time when this map tile was requested
            /// </summary>
            public DateTime LastRequestTime { get; set; }

            /// <summary>
            /// Tile data
            /// </summary>
            public TerrainTileData TileData { get; }
        }

        private class DownloadQueueItem
        {
            public DownloadQueueItem(string source, TerrainTileModel requester, int requesterTileIndex)
            {
                Source = source;
                Requester = requester;
                RequesterTileIndex = requesterTileIndex;
            }
            /// <summary>
            /// Source of the file where requested tile is located
            /// </summary>
            public string Source { get; }
            /// <summary>
            /// Instance that requested tile to be downloaded
            /// </summary>
            public TerrainTileModel Requester { get; }

            /// <summary>
            /// Index of the requested tile requested
            /// </summary>
            public int RequesterTileIndex { get; }
        }
    }
}
