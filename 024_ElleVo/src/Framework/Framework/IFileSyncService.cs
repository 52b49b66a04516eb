using System;
using System.Collections.Generic;
using System.IO;

namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// The project's file library, kept in step between stations: files are added by path, found by
    /// id or hash, and observers hear when a file of a given name is added or updated.
    /// </summary>
    public interface IFileSyncService
    {
        IEnumerable<IFile> Files { get; }

        /// <summary>
        /// Adds the file to the library and returns its id (Guid.Empty when it cannot be added).
        /// </summary>
        Guid AddFile(string fileName);

        Guid AddFile(string fileName, Stream stream);

        IFile GetFile(Guid id);

        IFile GetFile(string hash);

        /// <summary>
        /// Subscribes to the file of the given name (relative to the project root); the observer
        /// gets OnNext with the name whenever that file is added or updated.
        /// </summary>
        IDisposable Subscribe(string fileName, IObserver<string> observer);

        void AddMetaDataForFile(string fullPathToFile, bool allowUpdate = false);

        void RemoveFileReference(string fullPath);
    }
}
