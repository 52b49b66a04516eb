using System.Threading.Tasks;

namespace ElleVo.Framework
{
    /// <summary>
    /// A list editor whose add and remove run asynchronously (see AddRemoveButtonsAsyncViewModel).
    /// </summary>
    public interface IAddRemoveAsync
    {
        bool CanAdd();

        Task AddAsync();

        bool CanRemove();

        Task RemoveAsync();
    }
}
