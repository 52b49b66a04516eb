/*
 * A contract for getting one callback when synchronization starts and another when it ends.
 */
namespace ElleVo.NetworkService.Models
{
    public interface INotifyOnStartAndEnd
    {
        void NotifySynchronizationStarting();

        void NotifySynchronizationEnding();
    }
}
