using System.IO;
using ElleVo.Framework.Framework;

namespace ElleVo.Files
{
    /// <summary>
    /// Writes a file's content straight to its path on disk, creating its folder when needed.
    /// </summary>
    internal class FileWriteStreamManager : IWriteStreamManager
    {
        private readonly string fullPath;

        public FileWriteStreamManager(string fullPath)
        {
            this.fullPath = fullPath;
        }

        public Stream GetWriteStream()
        {
            var dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            return new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public void Dispose()
        {
        }
    }
}
