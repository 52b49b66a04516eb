namespace ElleVo.Files
{
    /// <summary>
    /// Takes in files found in the project folder: a file gets (or refreshes) its metadata entry,
    /// and a file that went away loses its entry.
    /// </summary>
    internal interface IInputFileProcessor
    {
        void AddMetaDataForFile(string fullPathToFile, bool allowUpdate = false);

        void RemoveFileReference(string fullPath);
    }
}
