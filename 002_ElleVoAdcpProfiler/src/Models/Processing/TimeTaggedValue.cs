/*
 * Pairs a UTC time with a value, either a double or an ADCP profile section. The implicit
 * conversion lets a TimeTaggedValue be used directly as its double value, dropping the time. The
 * factory extensions turn heading and elevation observations into time-tagged doubles for depth
 * and heading series.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    public struct TimeTaggedValue
    {
        public TimeTaggedValue(DateTime utcTime, double value)
        {
            UtcTime = utcTime;
            Value = value;
        }

        public DateTime UtcTime { get; }

        public double Value { get; }

        public static implicit operator double(TimeTaggedValue timeTagged)
        {
            return timeTagged.Value;
        }
    }

    static class TimeTaggedValueFactory
    {
        public static TimeTaggedValue GetTimeTaggedValue(this HeadingObservation headingObs)
        {
            // Stores the heading in decimal degrees.
            return new TimeTaggedValue(headingObs.UtcTime, headingObs.Heading.DecimalDegrees);
        }

        public static TimeTaggedValue GetTimeTaggedValue(this ElevationObservation obs)
        {
            // Stores the depth's ElevationValue.
            return new TimeTaggedValue(obs.UtcTime, obs.Depth.ElevationValue);
        }
    }

    public class TimeTaggedAdcpProfileSection
    {
        public TimeTaggedAdcpProfileSection(DateTime utcTime, AdcpProfileSection value)
        {
            UtcTime = utcTime;
            Value = value;
        }

        public DateTime UtcTime { get; }

        public AdcpProfileSection Value { get; }
    }
}
