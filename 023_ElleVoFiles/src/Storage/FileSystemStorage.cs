/*
 * Stores library files as ordinary files under the project root folder, each paired with an XML
 * metadata file whose name adds an extension to its path. Initialize rebuilds the owner's list
 * from every metadata file it finds. Write, replace, rename and delete change content and metadata
 * together through the shared path helpers. Replacing writes the content first, then sets the hash
 * and saves the metadata, so the stored hash follows the new bytes. The read and write scopes hold
 * no state, and the stream managers open the disk path directly.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Framework.Framework;

namespace ElleVo.Files
{
    /// <summary>
    /// Keeps each file as a plain file under the project folder, with its metadata in an XML file
    /// beside it (see <see cref="GetMetaName"/>).
    /// </summary>
    internal class FileSystemStorage : IFileStore
    {
        /// <summary>
        /// Metadata file names and the ignore test in InputFileWatcherService both depend on this
        /// suffix; files saved under another suffix would not be found by Initialize.
        /// </summary>
        private const string MetaExtension = ".filemeta";
        private const string MetaElementName = "File";

        private readonly FileLibrary owner;

        public FileSystemStorage(FileLibrary owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The metadata file of a content file: the same path with the metadata extension added.
        /// </summary>
        public static string GetMetaName(string fullPath) => fullPath + MetaExtension;

        /// <summary>
        /// Case-insensitive suffix test, where null counts as not metadata; for example,
        /// report.pdf.FILEMETA matches and report.pdf does not.
        /// </summary>
        public static bool IsMetaName(string path) => path != null && path.EndsWith(MetaExtension, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A relative name is joined to the configured root; Path.Combine returns the second part
        /// unchanged when it is already rooted.
        /// </summary>
        private static string GetFullPath(string fileNameRelativeToProjectRoot) => Path.Combine(Config.RootProjectFolder, fileNameRelativeToProjectRoot);

        private static void EnsureDirectory(string fullPath)
        {
            var dir = Path.GetDirectoryName(fullPath);
            // GetDirectoryName gives null or empty for a bare root or a name without a folder, so
            // creation is skipped; CreateDirectory does nothing for a folder that already exists.
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Plain files need no session; the scopes only mark where one begins and ends.
        /// </summary>
        public IDisposable OpenRead() => new Scope();

        public IDisposable OpenWrite() => new Scope();

        public void Cleanup()
        {
        }

        /// <summary>
        /// Lists every file whose metadata is found under the project folder with the owner.
        /// </summary>
        public void Initialize()
        {
            var root = Config.RootProjectFolder;
            // With no configured or existing root folder, the owner gets no files.
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return;

            // The search is recursive, so metadata in any subfolder is found.
            foreach (var metaName in Directory.EnumerateFiles(root, "*" + MetaExtension, SearchOption.AllDirectories))
            {
                try
                {
                    var element = XElement.Load(metaName);
                    // A missing or malformed Id throws and that file is skipped; a missing Hash
                    // yields null.
                    var id = (Guid)element.Element("Id");
                    var hash = (string)element.Element("Hash");
                    // Each file is added on its own, so one unreadable metadata file does not stop
                    // the rest.
                    owner.AddOrUpdate(new[] { owner.CreateFile(id, hash, element) });
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine($"Error reading file metadata {metaName}: {ex.Message}");
                }
            }
        }

        public Stream GetWriteFileStream(string uri)
        {
            var fullPath = GetFullPath(uri);
            EnsureDirectory(fullPath);
            // FileMode.Create replaces any existing content, and FileShare.Read lets others read
            // during the write; the caller disposes the stream.
            return new FileStream(fullPath, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        /// <summary>
        /// A stream read from the file's own place (a file added where it already lies) is
        /// already stored: nothing is written.
        /// </summary>
        private static bool IsInPlace(File file, Stream stream)
        {
            // For example, a FileStream opened on the root plus docs/a.pdf, for a file named
            // docs/a.pdf, compares equal in any case; writing it would first empty that same file
            // through FileMode.Create.
            return stream is FileStream fileStream
                && string.Equals(Path.GetFullPath(fileStream.Name), Path.GetFullPath(GetFullPath(file.FileNameRelativeToProjectRoot)), StringComparison.OrdinalIgnoreCase);
        }

        public void WriteFile(File file, Stream stream)
        {
            if (IsInPlace(file, stream))
                return;
            using var target = GetWriteFileStream(file.FileNameRelativeToProjectRoot);
            stream.CopyTo(target);
        }

        public async Task WriteFileAsync(File file, byte[] content)
        {
            // The content is already in memory, so no in-place check is needed.
            using var target = GetWriteFileStream(file.FileNameRelativeToProjectRoot);
            await target.WriteAsync(content, 0, content.Length);
        }

        public async Task WriteFileAsync(File file, Stream stream)
        {
            if (IsInPlace(file, stream))
                return;
            using var target = GetWriteFileStream(file.FileNameRelativeToProjectRoot);
            await stream.CopyToAsync(target);
        }

        public void WriteMetaData(IFile file)
        {
            if (!(file is IReadWrite readWrite))
                throw new ArgumentException("The file cannot write its metadata", nameof(file));

            var metaName = GetMetaName(GetFullPath(file.FileNameRelativeToProjectRoot));
            EnsureDirectory(metaName);
            readWrite.ToXElement(MetaElementName).Save(metaName);
        }

        public async Task ReplaceFileAsync(IFile file, byte[] content, string hash)
        {
            // The target is closed before the hash and metadata change, so a failed write leaves
            // both as they were.
            using (var target = GetWriteFileStream(file.FileNameRelativeToProjectRoot))
                await target.WriteAsync(content, 0, content.Length);
            file.Hash = hash;
            WriteMetaData(file);
        }

        public async Task ReplaceFileAsync(IFile file, Stream stream, string hash)
        {
            using (var target = GetWriteFileStream(file.FileNameRelativeToProjectRoot))
                await stream.CopyToAsync(target);
            file.Hash = hash;
            WriteMetaData(file);
        }

        public void ReplaceFile(IFile existing, byte[] content, string hash)
        {
            using (var target = GetWriteFileStream(existing.FileNameRelativeToProjectRoot))
                target.Write(content, 0, content.Length);
            existing.Hash = hash;
            WriteMetaData(existing);
        }

        public void DeleteFile(File file)
        {
            var fullPath = GetFullPath(file.FileNameRelativeToProjectRoot);
            // A file already gone from disk still loses its metadata.
            if (System.IO.File.Exists(fullPath))
                System.IO.File.Delete(fullPath);
            DeleteMeta(file.FileNameRelativeToProjectRoot);
        }

        /// <summary>
        /// Moves the content to the new name and writes the metadata under it; false when the
        /// content is missing or the new name is taken.
        /// </summary>
        public bool Rename(File found, string networkItemFileName)
        {
            try
            {
                var from = GetFullPath(found.FileNameRelativeToProjectRoot);
                var to = GetFullPath(networkItemFileName);
                // Refuses to overwrite an existing target or to move a missing source.
                if (!System.IO.File.Exists(from) || System.IO.File.Exists(to))
                    return false;

                EnsureDirectory(to);
                System.IO.File.Move(from, to);
                // The old metadata is deleted while the name still points at it, and the new name
                // is set before WriteMetaData so the metadata is saved under it.
                DeleteMeta(found.FileNameRelativeToProjectRoot);
                found.FileNameRelativeToProjectRoot = networkItemFileName;
                WriteMetaData(found);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is traced and reported as false.
                System.Diagnostics.Trace.WriteLine($"Error renaming {found.FileNameRelativeToProjectRoot}: {ex.Message}");
                return false;
            }
        }

        public void DeleteMeta(string foundFileNameRelativeToProjectRoot)
        {
            var metaName = GetMetaName(GetFullPath(foundFileNameRelativeToProjectRoot));
            if (System.IO.File.Exists(metaName))
                System.IO.File.Delete(metaName);
        }

        /// <summary>
        /// Stream managers take their path from the file's own GetFullPath rather than from the
        /// root join above.
        /// </summary>
        public IWriteStreamManager CreateWriteStreamManager(IFile file) => new FileWriteStreamManager(file.GetFullPath());

        public IReadStreamManager CreateReadStreamManager(IFile file) => new FileReadStreamManager(file.GetFullPath());

        public IReadStreamProvider GetReadStreamProvider(IFile connection) => new FileReadStreamManager(connection.GetFullPath());

        private sealed class Scope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
