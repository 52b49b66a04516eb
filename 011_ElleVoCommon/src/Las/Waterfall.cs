using System;
using System.Collections.Generic;
using ElleVo.Common.Las.Core;

namespace ElleVo.Common.Las
{
    /// <summary>
    /// Collects waterfall scan lines into chunks of ChunkSize lines. A chunk is published once it
    /// is full; when more than MaximumChunks are held, the oldest is dropped and published as
    /// removed. Thread safe: lines may be added from any thread, and events are raised on it.
    /// </summary>
    public class Waterfall
    {
        private readonly object sync = new object();
        private readonly Queue<ScanLineChunk> chunks = new Queue<ScanLineChunk>();
        private List<ILasWaterfallLine> currentLines;

        public Waterfall(int chunkSize = 100, int maximumChunks = 50)
        {
            if (chunkSize < 1) throw new ArgumentOutOfRangeException(nameof(chunkSize));
            if (maximumChunks < 1) throw new ArgumentOutOfRangeException(nameof(maximumChunks));
            ChunkSize = chunkSize;
            MaximumChunks = maximumChunks;
            currentLines = new List<ILasWaterfallLine>(chunkSize);
        }

        public int ChunkSize { get; }
        public int MaximumChunks { get; }

        public event EventHandler<ScanLineChunkEventAgs> ScanLineChunkAdded;
        public event EventHandler<ScanLineChunkEventAgs> ScanLineChunkRemoved;

        /// <summary>
        /// Subscribes both handlers and returns the chunks already held, oldest first, so a
        /// subscriber sees every chunk exactly once.
        /// </summary>
        public IReadOnlyList<ScanLineChunk> Subscribe(EventHandler<ScanLineChunkEventAgs> added, EventHandler<ScanLineChunkEventAgs> removed)
        {
            lock (sync)
            {
                ScanLineChunkAdded += added;
                ScanLineChunkRemoved += removed;
                return chunks.ToArray();
            }
        }

        public void AddScanLine(ILasWaterfallLine line)
        {
            if (line == null)
            {
                return;
            }

            ScanLineChunk added = null;
            ScanLineChunk removed = null;
            EventHandler<ScanLineChunkEventAgs> addedHandler;
            EventHandler<ScanLineChunkEventAgs> removedHandler;
            lock (sync)
            {
                currentLines.Add(line);
                if (currentLines.Count >= ChunkSize)
                {
                    added = new ScanLineChunk(currentLines);
                    currentLines = new List<ILasWaterfallLine>(ChunkSize);
                    chunks.Enqueue(added);
                    if (chunks.Count > MaximumChunks)
                    {
                        removed = chunks.Dequeue();
                    }
                }

                addedHandler = ScanLineChunkAdded;
                removedHandler = ScanLineChunkRemoved;
            }

            if (removed != null)
            {
                removedHandler?.Invoke(this, new ScanLineChunkEventAgs(removed));
            }

            if (added != null)
            {
                addedHandler?.Invoke(this, new ScanLineChunkEventAgs(added));
            }
        }
    }
}
