using System;
using System.IO;

namespace ElleVo.Common.Helpers;

public static class PathHelpers
{
    /// <summary>
    /// True when both paths name the same file or folder: compared as full paths, without a
    /// trailing separator and ignoring case (Windows file names).
    /// </summary>
    public static bool ArePathsEqual(string path1, string path2)
    {
        if (path1 == null || path2 == null)
            return path1 == path2;
        return string.Equals(Normalize(path1), Normalize(path2), StringComparison.OrdinalIgnoreCase);
    }

    private static string Normalize(string path)
    {
        return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }
}
