/*
 * Holds content blobs that can be read from a local file, a Redis hash or a MongoDB GridFS bucket,
 * all through IDbBlob. A FileBlob reads a file on disk and can gzip it into memory.
 * RedisBlob.AddBlobs copies the streams of FileBlobs into Redis hashes keyed by digest and records
 * the digest list under a caller-given hash, and RedisBlob.ReadBlobs turns that list back into
 * RedisBlobs. MongoDbBlob.AddBlobs uploads any IDbBlob to GridFS or reuses an existing upload and
 * returns the ids, and MongoDbBlob.ReadBlobs rebuilds blobs from those ids. Each class opens its
 * stream lazily, once per instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using StackExchange.Redis;

namespace ElleVo.NetworkService.Models
{
    public class FileBlob : IDbBlob
    {
        public FileBlob(string filePath, bool compress = false)
        {
            // The path is stored relative to the current directory, and the hash, the timestamp
            // and the later stream all open that relative path, so they resolve against whatever
            // the current directory is at each of those moments.
            FileName = FileHelpers.RelativePathTo(Environment.CurrentDirectory, filePath);
            Digest = FileHelpers.GetFileHash(FileName);
            LastModifiedUtc = File.GetLastWriteTimeUtc(FileName);
            // Because the Lazy holds a single task, CreateStreamAsync, CreateStream and GetStream
            // all hand back the same stream instance, so whichever caller disposes it ends it for
            // every other caller.
            lazyStream = new Lazy<Task<Stream>>(async () =>
            {
                if (!compress)
                    return new FileStream(FileName, FileMode.Open);

                var outStream = new MemoryStream();
                // leaveOpen is true so that disposing the GZipStream flushes the gzip trailer into
                // outStream without closing the memory stream it returns.
                using (var tinyStream = new GZipStream(outStream, CompressionMode.Compress, true))
                using (var fileStream = new FileStream(FileName, FileMode.Open))
                    await fileStream.CopyToAsync(tinyStream);
                // The stream is rewound so readers start at the compressed data rather than at its
                // end.
                outStream.Position = 0;
                return outStream;
            });
        }

        public string FileName { get; }

        public string Digest { get; }

        public DateTime LastModifiedUtc { get; }

        public Stream GetStream()
            => lazyStream.Value.Result;

        public Task<Stream> CreateStreamAsync()
            => lazyStream.Value;

        public Stream CreateStream()
            => lazyStream.Value.Result;

        readonly Lazy<Task<Stream>> lazyStream;
    }

    public class RedisBlob : IDbBlob
    {
        internal RedisBlob(string digest, IDatabase database)
        {
            Digest = digest;
            // The HashGet call in this method-group expression runs here in the constructor; only
            // the conversion of its result to a string is deferred to the first FileName read.
            lazyFileName = new Lazy<string>(database.HashGet(Key, FilenameField).ToString);
            lazyStream = new Lazy<Task<Stream>>(async () =>
            {
                // The content field holds raw bytes, which the RedisValue cast turns into the
                // backing array of the returned MemoryStream.
                return new MemoryStream((byte[]) await ReadFromCacheAsync(database));
            });
        }

        internal string Key => $"blob:{Digest}";

        public string FileName => lazyFileName.Value;
        public string Digest { get; }

        /// <summary>
        /// ReadBlobs never sets this, so blobs built there keep default(DateTime) unless a caller
        /// assigns it.
        /// </summary>
        public DateTime LastModifiedUtc { get; set; }

        public Task<Stream> CreateStreamAsync() => lazyStream.Value;

        public Stream CreateStream()
            => lazyStream.Value.Result;

        private Task<RedisValue> ReadFromCacheAsync(IDatabase database)
        {
            return database.HashGetAsync(Key, ContentField);
        }

        private const string BlobsField = "blobs";
        private const string FilenameField = "filename";
        private const string ContentField = "content";

        readonly Lazy<Task<Stream>> lazyStream;
        readonly Lazy<string> lazyFileName;

        /// <summary>
        /// Each blob is fully copied into memory and written as two fields, filename and content,
        /// under the hash blob:{digest}, so blobs with equal digests share one Redis hash. The hash
        /// named by hashKey then gets the comma-joined digest list in its blobs field.
        /// </summary>
        internal static void AddBlobs(string hashKey, FileBlob[] blobs, IDatabase db)
        {
            if (blobs == null)
                return;

            foreach (var blob in blobs)
            {
                if (!db.HashExists(hashKey, ContentField))
                {
                    using (var ms = new MemoryStream())
                    using (var stream = blob.CreateStream())
                    {
                        stream.CopyTo(ms);

                        // This key has the same form as RedisBlob.Key, which lets ReadBlobs find
                        // the content again from the digest alone.
                        var blobKey = $"blob:{blob.Digest}";
                        db.HashSet(blobKey, FilenameField, blob.FileName ?? string.Empty);
                        db.HashSet(blobKey, ContentField, ms.ToArray());
                    }
                }
            }

            // For digests "a1" and "b2" the blobs field becomes "a1,b2"; an empty array stores an
            // empty string, which ReadBlobs reads back as null.
            var digests = string.Join(",", blobs.Select(b => b.Digest));
            db.HashSet(hashKey, BlobsField, digests);
        }

        /// <summary>
        /// Returns null when the blobs field is missing or empty; otherwise one RedisBlob per
        /// digest, in stored order, each of which loads its content only when its stream is first
        /// requested.
        /// </summary>
        internal static IReadOnlyList<IDbBlob> ReadBlobs(string hashKey, IDatabase db)
        {
            if (!db.HashExists(hashKey, BlobsField))
                return null;

            var value = (string)db.HashGet(hashKey, BlobsField);
            if (string.IsNullOrEmpty(value))
                return null;

            return value
                     .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)
                     .ToArray()
                     .Select(i => new RedisBlob(i, db))
                     .ToArray();
        }
    }

    public class MongoDbBlob : IDbBlob
    {
        private const string DigestField = "digest";
        private const string LastModifiedField = "lastModified";

        /// <summary>
        /// Reads the file's metadata once from the bucket; the download stream is opened only when
        /// first requested.
        /// </summary>
        internal MongoDbBlob(GridFSBucket gridFsBucket, ObjectId id)
        {
            var filter = Builders<GridFSFileInfo<ObjectId>>.Filter.Eq(i => i.Id, id);
            var fileInfo = gridFsBucket.Find(filter).FirstOrDefault();
            // ReadBlobs catches this and skips the id.
            if (fileInfo == null) throw new ArgumentNullException($"id {id} not found on gridfsbucket");

            Digest = fileInfo.Metadata[DigestField].ToString();
            LastModifiedUtc = fileInfo.Metadata[LastModifiedField].ToUniversalTime();
            FileName = fileInfo.Filename;
            lazyStream = new Lazy<Task<Stream>>(async () => await gridFsBucket.OpenDownloadStreamAsync(id));
        }

        public string FileName { get; }
        public string Digest { get; }
        public DateTime LastModifiedUtc { get; set; }

        public Task<Stream> CreateStreamAsync() => lazyStream.Value;

        public Stream CreateStream()
            => lazyStream.Value.Result;

        readonly Lazy<Task<Stream>> lazyStream;

        /// <summary>
        /// A blob whose file name and digest both match an existing GridFS file reuses that file's
        /// id; otherwise every file with the same name is deleted and the blob is uploaded with its
        /// digest and timestamp as metadata. Ids come back in the same order as the input blobs.
        /// </summary>
        internal static List<ObjectId> AddBlobs(IDbBlob[] blobs, GridFSBucket gridFsBucket)
        {
            if (blobs == null)
                return null;

            var idList = new List<ObjectId>();
            foreach (var blob in blobs)
            {
                var nameFilter = Builders<GridFSFileInfo<ObjectId>>.Filter.Eq(i => i.Filename, blob.FileName);
                var filter = nameFilter &
                             Builders<GridFSFileInfo<ObjectId>>.Filter.Eq(i => i.Metadata[DigestField], (BsonValue)blob.Digest);
                var existing = gridFsBucket.Find(filter).FirstOrDefault();
                if (existing != null)
                {
                    idList.Add(existing.Id);
                    continue;
                }

                // Files with this name but a different digest are deleted before the new upload.
                gridFsBucket.Find(nameFilter)
                            .ForEachAsync(i => gridFsBucket.Delete(i.Id));

                var uploadOptions = new GridFSUploadOptions()
                {
                    Metadata = new BsonDocument()
                               {
                                   { DigestField, blob.Digest },
                                   { LastModifiedField, blob.LastModifiedUtc },
                               },
                };

                using (var stream = blob.CreateStream())
                {
                    var id = gridFsBucket.UploadFromStream(blob.FileName, stream, uploadOptions);
                    idList.Add(id);
                }
            }

            return idList;
        }

        /// <summary>
        /// Ids that fail to load are traced and left out, so the result can be shorter than files;
        /// a null list gives null.
        /// </summary>
        internal static IReadOnlyList<IDbBlob> ReadBlobs(List<ObjectId> files, GridFSBucket gridFsBucket)
        {
            var list = new List<IDbBlob>();
            if (files == null)
                return null;

            foreach (var file in files)
            {
                try
                {
                    var blob = new MongoDbBlob(gridFsBucket, file);
                    list.Add(blob);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }

            return list;
        }
    }
}
