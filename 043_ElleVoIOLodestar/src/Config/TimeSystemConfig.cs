/*
 * Plain holder for the time-system settings that TimeSystem fills from the device and compares in
 * ApplyConfigAsync; the copy constructor copies all six values.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class TimeSystemConfig : BindableObject, IEquatable<TimeSystemConfig>
    {
        public TimeSystemConfig()
        {
        }

        public TimeSystemConfig(TimeSystemConfig other)
        {
            ZdaPort = other.ZdaPort;
            PpsPort = other.PpsPort;
            TimeSystemSource = other.TimeSystemSource;
            PpsMode = other.PpsMode;
            ZdaLatency = other.ZdaLatency;
            RtcUpdateInterval = other.RtcUpdateInterval;
        }

        public TimeSystemSource TimeSystemSource { get; set; }

        public int ZdaPort { get; set; }

        public PpsPort PpsPort { get; set; }

        public PpsMode PpsMode { get; set; }

        public TimeSpan ZdaLatency { get; set; }

        public TimeSpan RtcUpdateInterval { get; set; }

        #region IEquatable<TimeSystemConfig>

        /// <summary>
        /// Value equality over all six settings; TimeSpans compare by ticks, so 1.0 s and 1000 ms
        /// count as equal, and a null argument is never equal.
        /// </summary>
        public bool Equals(TimeSystemConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return TimeSystemSource == other.TimeSystemSource &&
                   ZdaPort == other.ZdaPort &&
                   PpsPort == other.PpsPort &&
                   PpsMode == other.PpsMode &&
                   ZdaLatency.Equals(other.ZdaLatency) &&
                   RtcUpdateInterval.Equals(other.RtcUpdateInterval);
        }

        #endregion
    }
}
