using System;
using System.IO;
using System.Linq;

namespace ElleVo.Common
{
    public static partial class Config
    {
        private static readonly char[] FolderSeparators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// Whether a folder name or path can be used as a folder: not empty, no characters that
        /// are invalid in a path, and no folder name in it (after the root, e.g. "C:\") with
        /// characters that are invalid in a file name (such as * ? : |) or made of blanks only.
        /// Null is not valid.
        /// </summary>
        public static bool IsValidFolderName(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName) || folderName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            string root;
            try
            {
                root = Path.GetPathRoot(folderName) ?? string.Empty;
            }
            catch (ArgumentException)
            {
                return false;
            }

            var invalidNameChars = Path.GetInvalidFileNameChars();
            return folderName.Substring(root.Length)
                .Split(FolderSeparators, StringSplitOptions.RemoveEmptyEntries)
                .All(name => name.Trim().Length > 0 && name.IndexOfAny(invalidNameChars) < 0);
        }

        /// <summary>
        /// Whether a name can be used as a file or folder name on its own: not null or blank, and
        /// no characters that are invalid in a file name (such as \ / * ? : |).
        /// </summary>
        public static bool IsValidFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
