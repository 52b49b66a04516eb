/*
 * Strategy for the disabled method; it keeps the base's empty lifecycle methods and produces no
 * samples.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.TimeSync.Models
{
    internal class UtcTimeSyncNone : UtcTimeSyncStrategy
    {
        public UtcTimeSyncNone(UtcTimeSync utcTimeSync) : base(utcTimeSync)
        {
            UtcSyncMethod = UtcSyncMethod.None;
        }
    }
}
