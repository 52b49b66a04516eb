/*
 * Exposes a file's content as an IDbBlob. The name, modification time and digest are captured at
 * construction. The content is read only on the first request, into a MemoryStream, and is
 * gzip-compressed when requested.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using ElleVo.Framework.Framework;
using ElleVo.NetworkService.Models;

namespace ElleVo.Files.NetworkServices
{
    internal class StreamBlob : IDbBlob
    {
        /// <summary>
        /// Lazy runs the read once, so GetStream, CreateStream and CreateStreamAsync all return the
        /// same stream instance and share its position.
        /// </summary>
        private readonly Lazy<Task<Stream>> lazyStream;

        public StreamBlob(IFile file, bool compress = false)
        {
            FileName = file.FileNameRelativeToProjectRoot;
            LastModifiedUtc = file.LastModifiedUtc;
            Digest = file.GetDigest();
            lazyStream = new Lazy<Task<Stream>>(async () =>
            {

                using var streamManager = file.GetReadStreamManager();
                var outStream = new MemoryStream();
                if (compress)
                {
                    // leaveOpen is true, so disposing the GZipStream writes the gzip trailer into
                    // outStream without closing it, and the stream is rewound afterwards.
                    using (var tinyStream = new GZipStream(outStream, CompressionMode.Compress, true))
                        using (var readString = streamManager.GetReadStream())
                        {
                            await readString.CopyToAsync(tinyStream);
                        }
                } 
                else {
                    using (var inStream = streamManager.GetReadStream())
                    {
                        inStream.CopyTo(outStream);
                        outStream.Seek(0, SeekOrigin.Begin);
                        return outStream;
                    }
                }

                outStream.Seek(0, SeekOrigin.Begin);
                return outStream;
            });
        }

        public string FileName { get; }

        public string Digest { get; }

        public DateTime LastModifiedUtc { get; }

        public Stream GetStream()
        {
            // Result blocks until the read finishes, and a failed read surfaces as an
            // AggregateException.
            return lazyStream.Value.Result;
        }

        public Task<Stream> CreateStreamAsync()
        {
            return lazyStream.Value;
        }

        public Stream CreateStream() => lazyStream.Value.Result;
    }
}
