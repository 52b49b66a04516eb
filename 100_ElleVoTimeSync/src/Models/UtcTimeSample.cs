/*
 * Pairs a UTC reading with the system time taken at the same moment, and works out their
 * difference the first time it is asked for.
 */
using System;
using System.Security.Permissions;
using ProcessPrivileges;

namespace ElleVo.TimeSync.Models
{
    internal class UtcTimeSample
    {
        private DateTime? systemToUtcOffset;

        public DateTime UtcTime { get; set; }
        public TimeSpan SystemTime { get; set; }

        public DateTime SystemToUtcOffset
        {
            get
            {
                if (!systemToUtcOffset.HasValue)
                {
                    // The result is cached, so later changes to UtcTime or SystemTime do not
                    // change it.
                    systemToUtcOffset = UtcTime - SystemTime;
                }

                return systemToUtcOffset.Value;
            }
        }
    }
}
