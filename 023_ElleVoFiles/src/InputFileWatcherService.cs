using System;
using System.IO;
using System.Linq;

namespace ElleVo.Files
{
    /// <summary>
    /// Decides which files in the project folder the file library takes in.
    /// </summary>
    internal static class InputFileWatcherService
    {
        /// <summary>
        /// The library's own metadata files, and the temporary files of editors (~$name, name.tmp),
        /// are not project files.
        /// </summary>
        public static bool IsIgnored(string fileNameRelativeToProjectRoot)
        {
            if (string.IsNullOrWhiteSpace(fileNameRelativeToProjectRoot))
                return true;

            var name = Path.GetFileName(fileNameRelativeToProjectRoot);
            if (string.IsNullOrEmpty(name))
                return true;

            return FileSystemStorage.IsMetaName(name)
                || name.StartsWith("~$", StringComparison.Ordinal)
                || new[] { ".tmp", ".temp" }.Contains(Path.GetExtension(name), StringComparer.OrdinalIgnoreCase);
        }
    }
}
