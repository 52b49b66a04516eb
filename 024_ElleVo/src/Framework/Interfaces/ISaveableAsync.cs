using System.Threading.Tasks;

namespace ElleVo.Framework
{
    /// <summary>
    /// The screen form of an asynchronous saveable (see <see cref="SaveableScreenAsync"/>).
    /// </summary>
    public interface ISaveableAsync
    {
        bool HasChanges();

        Task SaveChangesAsync();

        void RevertChanges();

        bool IsValid();

        void TryClose(bool? dialogResult = null);
    }
}
