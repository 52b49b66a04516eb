/*
 * Lets a store supply per-file write and read stream managers and a read stream provider.
 */
using ElleVo.Framework.Framework;

namespace ElleVo.Files
{
    internal interface IStreamManagerProvider
    {
        IWriteStreamManager CreateWriteStreamManager(IFile file);
        IReadStreamManager CreateReadStreamManager(IFile file);
        IReadStreamProvider GetReadStreamProvider(IFile connection);
    }
}
