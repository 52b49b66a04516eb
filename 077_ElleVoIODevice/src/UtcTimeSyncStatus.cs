/*
 * Whether UTC time has been synchronised. NotSynced is zero, the default.
 */
namespace ElleVo.IODevice
{
    public enum UtcTimeSyncStatus
    {
        NotSynced,
        Synched
    }
}
