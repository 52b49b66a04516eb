namespace ElleVo.Framework
{
    /// <summary>
    /// An editor with pending changes that a dialog's OK, Cancel and Apply buttons save or revert.
    /// </summary>
    public interface ISaveable
    {
        bool HasChanges();

        void SaveChanges();

        void RevertChanges();

        bool IsValid();

        void TryClose(bool? dialogResult = null);
    }
}
