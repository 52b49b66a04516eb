/*
 * Read-only data about one named tracked item. Ranges and angles come as unit types with matching
 * double values, alongside speeds, a heading, a nullable time and a nullable time span.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IGuidanceTrackingData
    {
        string Name { get; }

        Length GridRange { get; }
        Length TrueRange { get; }
        Angle Bearing { get; }
        Angle ReverseBearing { get; }
        Angle Azimuth { get; }
        Angle ReverseAzimuth { get; }
        double GridRangeValue { get; }
        double TrueRangeValue { get; }
        double BearingValue { get; }
        double ReverseBearingValue { get; }
        double AzimuthValue { get; }
        double ReverseAzimuthValue { get; }
        double HeadingValue { get; }

        /// <summary>
        /// Vintage and IsTarget are the only members callers can set.
        /// </summary>
        double Vintage { get; set; }
        bool IsTarget { get; set; }

        Speed Vmg { get; }
        Speed HorzVmg { get; }
        Speed ResidualVmg { get; }
        Speed VertVmg { get; }
        DateTime? Toi { get; }
        TimeSpan? Tti { get; }
        Angle Cmg { get; }
    }
}
