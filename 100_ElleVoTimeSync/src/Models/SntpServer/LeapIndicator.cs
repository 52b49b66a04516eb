/*
 * The four values of the NTP leap indicator field, 0 to 3.
 */
namespace ElleVo.TimeSync.Models.SntpServer;

public enum LeapIndicator
{
    NoWarning = 0,
    LastMinuteContains61Second = 1,
    LastMinuteContains59Second = 2,
    NotSyncrhonizied = 3
}
