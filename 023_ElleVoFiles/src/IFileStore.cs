/*
 * Declares the contract for a file store that writes, replaces, renames and deletes file content
 * and metadata, in both synchronous and asynchronous forms. Through IStreamManagerProvider, it
 * also supplies per-file stream managers. The FileStoreType enum names two kinds of store.
 */
using ElleVo.Framework.Framework;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.Files
{
    enum FileStoreType
    {
        ZipPackage,
        FileSystem
    }

    internal interface IFileStore : IStreamManagerProvider
    {
        /// <summary>
        /// OpenRead and OpenWrite return IDisposable, so a caller can scope read or write access
        /// with a using block.
        /// </summary>
        IDisposable OpenRead();
        IDisposable OpenWrite();

        void Cleanup();

        void Initialize();

        Stream GetWriteFileStream(string uri);

        void WriteFile(File file, Stream stream);
        Task WriteFileAsync(File file, byte[] content);
        Task WriteFileAsync(File file, Stream stream);
        void WriteMetaData(IFile file);

        Task ReplaceFileAsync(IFile file, byte[] content, string hash);
        Task ReplaceFileAsync(IFile file, Stream stream, string hash);
        void ReplaceFile(IFile existing, byte[] content, string hash);

        void DeleteFile(File file);
        bool Rename(File found, string networkItemFileName);
        void DeleteMeta(string foundFileNameRelativeToProjectRoot);
    }
}
