// Stand-in for BruTile: FileCache, a tile cache on disk (one file per tile under <directory>/<level>/<col>/<row>.<format>).
using System;
using System.Globalization;
using System.IO;

namespace BruTile.Cache
{
    /// <summary>
    /// Stores each tile as its own file at directory/level/col/row.format, creating folders as
    /// needed, with one lock around Add and Find; Find gives null for a missing tile or for one
    /// older than a nonzero expire time.
    /// </summary>
    public class FileCache : IPersistentCache<byte[]>
    {
        private readonly object _syncRoot = new object();
        private readonly string _directory;
        private readonly string _format;
        private readonly TimeSpan _cacheExpireTime;

        /// <summary>
        /// format is the file extension without dot; tiles older than cacheExpireTime are not
        /// found (TimeSpan.Zero keeps them for ever). The directory is created when missing.
        /// </summary>
        public FileCache(string directory, string format, TimeSpan cacheExpireTime)
        {
            if (string.IsNullOrEmpty(directory))
                throw new ArgumentException("A cache directory is needed.", nameof(directory));
            _directory = directory;
            _format = string.IsNullOrEmpty(format) ? "png" : format.TrimStart('.');
            _cacheExpireTime = cacheExpireTime;
            Directory.CreateDirectory(_directory);
        }

        public void Add(TileIndex index, byte[] tile)
        {
            if (tile == null)
                return;
            lock (_syncRoot)
            {
                string fileName = GetFileName(index);
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.WriteAllBytes(fileName, tile);
            }
        }

        public byte[] Find(TileIndex index)
        {
            lock (_syncRoot)
            {
                string fileName = GetFileName(index);
                if (!File.Exists(fileName))
                    return null;
                if (_cacheExpireTime > TimeSpan.Zero && File.GetLastWriteTimeUtc(fileName) + _cacheExpireTime < DateTime.UtcNow)
                    return null;
                return File.ReadAllBytes(fileName);
            }
        }

        private string GetFileName(TileIndex index)
        {
            return Path.Combine(_directory,
                index.Level.ToString(CultureInfo.InvariantCulture),
                index.Col.ToString(CultureInfo.InvariantCulture),
                index.Row.ToString(CultureInfo.InvariantCulture) + "." + _format);
        }
    }
}
