using System;

namespace ElleVo.Files
{
    /// <summary>
    /// Creates the store of the given type for a library.
    /// </summary>
    internal static class FileStoreFactory
    {
        public static IFileStore CreateFileStore(FileLibrary owner, FileStoreType type)
        {
            switch (type)
            {
                case FileStoreType.FileSystem:
                    return new FileSystemStorage(owner);
                default:
                    throw new NotSupportedException($"File store type {type} is not supported");
            }
        }
    }
}
