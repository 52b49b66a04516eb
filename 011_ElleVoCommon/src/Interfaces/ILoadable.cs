/*
 * Lifecycle members in pairs: Load with OnLoaded, and Unload with OnUnloaded.
 */
namespace ElleVo.Common.Interfaces
{
    public interface ILoadable
    {
        void Load();
        void OnLoaded();
        void Unload();
        void OnUnloaded();
    }
}
