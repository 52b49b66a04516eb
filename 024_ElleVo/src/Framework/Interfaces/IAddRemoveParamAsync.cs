using System.Threading.Tasks;

namespace ElleVo.Framework
{
    /// <summary>
    /// The asynchronous form of <see cref="IAddRemoveParam"/> (see
    /// AddRemoveButtonsParametersAsyncViewModel).
    /// </summary>
    public interface IAddRemoveParamAsync
    {
        bool CanAdd(string parameter);

        Task AddAsync(string parameter);

        bool CanRemove();

        Task RemoveAsync();
    }
}
