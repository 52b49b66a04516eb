using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace ElleVo.Common.Helpers;

/// <summary>
/// File names and paths (relative to the program's folder, made valid, shortened for display),
/// the open/save file dialogs, and file hashes.
/// </summary>
public static class FileHelpers
{
    /// <summary>
    /// The path of toPath relative to the folder fromDirectory, e.g. "Data\\line.rln" for
    /// "C:\\Project\\Data\\line.rln" from "C:\\Project"; "..\\" where it lies outside. A path on
    /// another drive (or that is not rooted) is returned as it is.
    /// </summary>
    public static string RelativePathTo(string fromDirectory, string toPath)
    {
        if (string.IsNullOrEmpty(fromDirectory) || string.IsNullOrEmpty(toPath) || !Path.IsPathRooted(toPath))
            return toPath;

        var fromFull = Path.GetFullPath(fromDirectory);
        var toFull = Path.GetFullPath(toPath);
        if (!string.Equals(Path.GetPathRoot(fromFull), Path.GetPathRoot(toFull), StringComparison.OrdinalIgnoreCase))
            return toPath;

        if (!fromFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            fromFull += Path.DirectorySeparatorChar;

        var relative = Uri.UnescapeDataString(new Uri(fromFull).MakeRelativeUri(new Uri(toFull)).ToString());
        return relative.Replace('/', Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// The folder and the file name of a file given absolute or relative to rootFolder, e.g. to
    /// start a file dialog there. With no file the folder is rootFolder and the name empty.
    /// </summary>
    public static void GetAbsolutePathAndFile(string rootFolder, string file, out string directory, out string fileName)
    {
        if (string.IsNullOrWhiteSpace(file))
        {
            directory = rootFolder;
            fileName = string.Empty;
            return;
        }

        var fullPath = Path.IsPathRooted(file) || string.IsNullOrEmpty(rootFolder) ? file : Path.Combine(rootFolder, file);
        directory = Path.GetDirectoryName(fullPath);
        fileName = Path.GetFileName(fullPath);
    }

    /// <summary>
    /// The name with every character that a file name may not hold replaced by replacement.
    /// </summary>
    public static string MakeValidFileName(this string name, char replacement)
    {
        if (string.IsNullOrEmpty(name))
            return name;

        var invalid = Path.GetInvalidFileNameChars();
        return new string(name.Select(c => invalid.Contains(c) ? replacement : c).ToArray());
    }

    /// <summary>
    /// The path with every character that a path may not hold replaced by replacement; folder
    /// separators and the drive colon are kept.
    /// </summary>
    public static string MakeValidPath(string path, char replacement)
    {
        if (string.IsNullOrEmpty(path))
            return path;

        var invalid = Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }).ToArray();
        var chars = path.ToCharArray();
        for (var i = 0; i < chars.Length; i++)
        {
            var isDriveColon = chars[i] == ':' && i == 1 && char.IsLetter(chars[0]);
            if (invalid.Contains(chars[i]) || (chars[i] == ':' && !isDriveColon))
                chars[i] = replacement;
        }

        return new string(chars);
    }

    /// <summary>
    /// The text cut to at most maxLength characters.
    /// </summary>
    public static string Truncate(string text, int maxLength)
    {
        if (text == null || text.Length <= maxLength)
            return text;

        return text.Substring(0, Math.Max(0, maxLength));
    }

    /// <summary>
    /// The path shortened for display to at most maxLength characters by putting "..." in place
    /// of folders in the middle, keeping the root and the file name: "C:\\...\\Data\\line.rln".
    /// A file name that is itself too long keeps its end.
    /// </summary>
    public static string CompactPath(string path, int maxLength)
    {
        if (string.IsNullOrEmpty(path) || path.Length <= maxLength)
            return path;

        const string ellipsis = "...";
        var fileName = Path.GetFileName(path);
        var root = Path.GetPathRoot(path) ?? string.Empty;
        if (root.Length + ellipsis.Length + 1 + fileName.Length > maxLength)
        {
            var keep = Math.Max(0, maxLength - ellipsis.Length);
            return ellipsis + fileName.Substring(Math.Max(0, fileName.Length - keep));
        }

        var folders = (Path.GetDirectoryName(path) ?? string.Empty).Substring(Math.Min(root.Length, (Path.GetDirectoryName(path) ?? string.Empty).Length))
            .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries)
            .ToList();

        // Drop folders from the front until it fits.
        while (folders.Count > 0)
        {
            var candidate = root + ellipsis + Path.DirectorySeparatorChar + string.Join(Path.DirectorySeparatorChar.ToString(), folders.Concat(new[] { fileName }));
            if (candidate.Length <= maxLength)
                return candidate;
            folders.RemoveAt(0);
        }

        return root + ellipsis + Path.DirectorySeparatorChar + fileName;
    }

    /// <summary>
    /// Creates the file in the directory; when a file of that name is there already, the name gets
    /// " (1)", " (2)", ... before its extension, so no file is overwritten.
    /// </summary>
    public static FileStream CreateFileWithUniqueName(string directory, string fileName, FileMode mode, FileAccess access, FileShare share, int bufferSize)
    {
        Directory.CreateDirectory(directory);
        var baseName = Path.GetFileNameWithoutExtension(fileName);
        var extension = Path.GetExtension(fileName);
        var path = Path.Combine(directory, fileName);
        for (var i = 1; File.Exists(path); i++)
        {
            path = Path.Combine(directory, $"{baseName} ({i}){extension}");
        }

        return new FileStream(path, mode, access, share, bufferSize);
    }

    /// <summary>
    /// Copies the file, overwriting the destination, without blocking the caller.
    /// </summary>
    public static async Task CopyAsync(string sourcePath, string destinationPath)
    {
        using (var source = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read, 81920, true))
        using (var destination = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
        {
            await source.CopyToAsync(destination).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The SHA-1 hash of the file's content as lower case hex; null when the file does not exist.
    /// </summary>
    public static string GetFileHash(string fileName)
    {
        if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            return null;

        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (var sha1 = SHA1.Create())
        {
            return ToHex(sha1.ComputeHash(stream));
        }
    }

    /// <summary>
    /// The SHA-1 hash of the bytes as lower case hex.
    /// </summary>
    public static string GetSha1Hash(byte[] data)
    {
        using (var sha1 = SHA1.Create())
        {
            return ToHex(sha1.ComputeHash(data ?? new byte[0]));
        }
    }

    /// <summary>
    /// Asks the user for a file to open; null when the dialog is cancelled.
    /// </summary>
    public static string GetOpenFileName(string filter, string title = "Open File", string initialDirectory = null)
    {
        var dialog = new OpenFileDialog { Filter = filter ?? string.Empty, Title = title ?? "Open File", CheckFileExists = true };
        if (!string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory))
            dialog.InitialDirectory = initialDirectory;

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    /// <summary>
    /// Asks the user for files to open; an empty array when the dialog is cancelled.
    /// </summary>
    public static string[] GetOpenFileNames(string filter, string title = "Open Files", string initialDirectory = null)
    {
        var dialog = new OpenFileDialog { Filter = filter ?? string.Empty, Title = title ?? "Open Files", CheckFileExists = true, Multiselect = true };
        if (!string.IsNullOrEmpty(initialDirectory) && Directory.Exists(initialDirectory))
            dialog.InitialDirectory = initialDirectory;

        return dialog.ShowDialog() == true ? dialog.FileNames : new string[0];
    }

    /// <summary>
    /// Asks the user where to save a file, starting from savePath (a file name, or a full path
    /// whose folder the dialog opens in); null when the dialog is cancelled.
    /// </summary>
    public static string GetSaveFileName(string filter, string savePath = null, string title = "Save File")
    {
        var dialog = new SaveFileDialog { Filter = filter ?? string.Empty, Title = title ?? "Save File", AddExtension = true, OverwritePrompt = true };
        if (!string.IsNullOrEmpty(savePath))
        {
            var directory = Path.GetDirectoryName(savePath);
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                dialog.InitialDirectory = directory;
            dialog.FileName = Path.GetFileName(savePath);
        }

        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    private static string ToHex(byte[] bytes)
    {
        var builder = new StringBuilder(bytes.Length * 2);
        foreach (var b in bytes)
            builder.Append(b.ToString("x2"));
        return builder.ToString();
    }
}
