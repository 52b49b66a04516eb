using System;
using System.IO;

namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// Write access to one stored file for as long as the manager is not disposed.
    /// </summary>
    public interface IWriteStreamManager : IDisposable
    {
        /// <summary>
        /// A new stream that replaces the file's content; the caller disposes it.
        /// </summary>
        Stream GetWriteStream();
    }
}
