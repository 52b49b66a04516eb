/*
 * Selects the source used to synchronize UTC time.
 */
namespace ElleVo.TimeSync.Models;

public enum UtcSyncMethod
{
    None,
    Local,
    OnePps,
    Message,
    Network
}
