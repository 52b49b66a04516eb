using System;

namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// A file kept in the project's file library, identified by id and content hash and stored
    /// under a path relative to the project root.
    /// </summary>
    public partial interface IFile
    {
        Guid Id { get; set; }

        string Hash { get; set; }

        string FileNameRelativeToProjectRoot { get; set; }

        string RowVersion { get; set; }

        DateTime LastModifiedUtc { get; set; }

        bool Exists { get; }

        byte[] Content { get; }

        byte[] GetData();

        string GetFullPath();
    }
}
