using System;
using System.IO;

namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// Read access to one stored file for as long as the manager is not disposed.
    /// </summary>
    public interface IReadStreamManager : IDisposable
    {
        bool FileExists { get; }

        /// <summary>
        /// A new stream over the file's content; the caller disposes it.
        /// </summary>
        Stream GetReadStream();
    }
}
