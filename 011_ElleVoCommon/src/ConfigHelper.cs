/*
 * Copies a directory tree by copying its files and then recursing once per subfolder, and reports
 * success as a bool instead of throwing. Any exception message goes to Trace and the method
 * returns false. A source directory that does not exist copies nothing and still returns true.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ElleVo.Common {
  public static class ConfigHelper {
    public static bool CopyFolderContents (string sourcePath, string destinationPath, bool onlyIfNewer = false) {
      // Both paths are made to end in a backslash so that a subfolder name can be appended
      // directly, as the recursive call does.
      sourcePath = sourcePath.EndsWith ("\\") ? sourcePath : sourcePath + "\\";
      destinationPath = destinationPath.EndsWith ("\\") ? destinationPath : destinationPath + "\\";

      try {
        if (Directory.Exists (sourcePath)) {
          if (!Directory.Exists (destinationPath)) {
            Directory.CreateDirectory (destinationPath);
          }

          foreach (var file in Directory.GetFiles (sourcePath)) {
            var info = new FileInfo (file);
            var destinationFile = new FileInfo (string.Format("{0}\\{1}", destinationPath, info.Name));

            // A file is skipped only when the destination copy exists and is at least as recent,
            // so equal timestamps are not copied again.
            if (onlyIfNewer && destinationFile.Exists && destinationFile.LastWriteTimeUtc >= info.LastWriteTimeUtc)
              continue;

            info.CopyTo (destinationFile.FullName, true);
          }

          foreach (var folder in Directory.GetDirectories (sourcePath)) {
            var info = new DirectoryInfo (folder);
            // A failed subfolder stops the loop at once, and files copied before it stay in place.
            if (!CopyFolderContents (folder, destinationPath + info.Name, onlyIfNewer)) {
              return false;
            }
          }
        }
      } catch (Exception ex) {
        Trace.WriteLine(ex.Message);
        return false;
      }

      return true;
    }
  }
}
