using System.Threading.Tasks;

namespace ElleVo.Framework
{
    /// <summary>
    /// A saveable whose save runs asynchronously, so the dialog does not block while it saves.
    /// </summary>
    public interface IAsyncSaveable
    {
        bool HasChanges();

        Task SaveChangesAsync();

        void RevertChanges();

        bool IsValid();

        void TryClose(bool? dialogResult = null);
    }
}
