/*
 * Reads a stored file from one fixed disk path and also serves as a provider of fresh managers for
 * that same path; it holds nothing open, so Dispose has nothing to release.
 */
using System.IO;
using ElleVo.Framework.Framework;

namespace ElleVo.Files
{
    /// <summary>
    /// Reads a file's content straight from its path on disk.
    /// </summary>
    internal class FileReadStreamManager : IReadStreamManager, IReadStreamProvider
    {
        private readonly string fullPath;

        public FileReadStreamManager(string fullPath)
        {
            this.fullPath = fullPath;
        }

        public bool FileExists => System.IO.File.Exists(fullPath);

        /// <summary>
        /// ReadWrite sharing lets the file be read while another writer still has it open.
        /// </summary>
        public Stream GetReadStream() => new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        public IReadStreamManager CreateReadStreamManager() => new FileReadStreamManager(fullPath);

        public void Dispose()
        {
        }
    }
}
