/*
 * Finds a file by name anywhere beneath a fixed geodesy folder under the machine-wide common
 * application data directory, returning null when nothing is found.
 */
using System;
using System.IO;
using System.Linq;

namespace ElleVo.Geodetics
{
    internal class AncillaryFileHelper
    {
        private static readonly string CommonPath =
            Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(
                            Environment.SpecialFolder.CommonApplicationData), "Northwind Survey"), "Geodesy"));

        public static FileInfo FindFile(string fileName)
        {
            var directory = new DirectoryInfo(CommonPath);
            if (!directory.Exists)
                return null;
            // All subdirectories are searched, and with several matches whichever one the
            // enumeration yields first is returned.
            return directory
                .GetFiles(fileName, SearchOption.AllDirectories)
                .FirstOrDefault();
        }
    }
}
