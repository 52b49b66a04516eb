namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// Stream access and content digest of a library file.
    /// </summary>
    public partial interface IFile
    {
        IReadStreamManager GetReadStreamManager();

        IWriteStreamManager GetWriteStreamManager();

        /// <summary>
        /// Digest of the file's stored content as it is now.
        /// </summary>
        string GetDigest();
    }
}
