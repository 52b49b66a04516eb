/*
 * Triggers a synchronization through a single DoSync call.
 */
namespace ElleVo.Common.Interfaces
{
    public interface ISyncService
    {
        void DoSync();
    }
}
