using System;
using System.IO;
using System.IO.Compression;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Zip archives of folders, with a filter on the files taken.
/// </summary>
public static class ZipHelper
{
    /// <summary>
    /// Writes every file under the source folder for which the filter (given the full file path)
    /// returns true into a new archive; an existing archive is replaced. Entry names are relative
    /// to the source folder, or start with the folder's own name when includeBaseDirectory is set.
    /// </summary>
    public static void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName,
        CompressionLevel compressionLevel, bool includeBaseDirectory, Func<string, bool> filter)
    {
        var source = new DirectoryInfo(Path.GetFullPath(sourceDirectoryName));
        var basePath = includeBaseDirectory && source.Parent != null ? source.Parent.FullName : source.FullName;

        using (var archiveStream = new FileStream(destinationArchiveFileName, FileMode.Create, FileAccess.Write))
        using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
        {
            foreach (var file in source.EnumerateFiles("*", SearchOption.AllDirectories))
            {
                // The archive itself may lie inside the folder being packed.
                if (string.Equals(file.FullName, Path.GetFullPath(destinationArchiveFileName), StringComparison.OrdinalIgnoreCase))
                    continue;
                if (filter != null && !filter(file.FullName))
                    continue;

                var entryName = file.FullName.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    .Replace(Path.DirectorySeparatorChar, '/');
                var entry = archive.CreateEntry(entryName, compressionLevel);
                entry.LastWriteTime = file.LastWriteTime;
                using (var input = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var output = entry.Open())
                {
                    input.CopyTo(output);
                }
            }
        }
    }
}
