/*
 * Describes a stored blob by file name, digest and UTC modification time, and opens its content as
 * a stream, synchronously or asynchronously.
 */
using MongoDB.Driver.GridFS;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.NetworkService.Models
{
    public interface IDbBlob
    {
        string FileName { get; }

        string Digest { get; }

        DateTime LastModifiedUtc { get; }

        Task<Stream> CreateStreamAsync();

        Stream CreateStream();
    }

}
