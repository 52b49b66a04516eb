/*
 * Presents one decoded MruOpvtHssHr sentence as read-only display strings, each labelled and
 * grouped by the standard component-model attributes that property-grid style viewers read. Update
 * swaps in the latest sentence, and every getter reads through one cast of the stored sentence, so
 * values are formatted on each read rather than cached. Units are appended as text, and most
 * quantities are fixed to three decimals, with coordinates at seven.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr.ViewModels;

/// <summary>
/// The class-level DisplayName supplies the caption viewers read for this view model as a whole.
/// </summary>
[DisplayName("MRU OPTV HSSHR")]
internal class MruOptvHssHrViewModel : DataSentenceViewModel
{
    /// <summary>
    /// The base class keeps the sentence as DataSentence, which every getter below reads; the
    /// parameter type limits construction to this sentence type.
    /// </summary>
    public MruOptvHssHrViewModel(MruOpvtHssHr dataSentence) : base(dataSentence)
    {
    }

    /// <summary>
    /// Replaces the displayed sentence with the one passed in; nothing is formatted here, so the
    /// getters show the new data on their next read.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {
        // A null input leaves the previous sentence in place instead of clearing the display.
        if (dataSentence is null)
        {
            return;
        }

        DataSentence = dataSentence;
    }

    /// <summary>
    /// Every getter goes through this conversion, made fresh on each read, so there is no cached
    /// copy to keep in step with Update.
    /// </summary>
    private MruOpvtHssHr MruOpvtHssHr => DataSentence as MruOpvtHssHr;

    /// <summary>
    /// The verbatim string keeps the backslashes, which escape the colons and the dot so they print
    /// literally; 1 h 2 min 3.5 s prints as 01:02:03.500. With no Category, this row sits outside
    /// the groups.
    /// </summary>
    [DisplayName("Gps Time of Week")]
    public string UtcTimeOfDay => $@"{MruOpvtHssHr.GpsTimeOfWeek:hh\:mm\:ss\.fff}";

    /// <summary>
    /// F3 fixes three decimals using the current culture's separator, so a heading of 12.34567
    /// degrees shows as 12.346°.
    /// </summary>
    [Category("Attitude")]
    [DisplayName("Heading")]
    public string Heading => $"{MruOpvtHssHr.Heading.DecimalDegrees:F3}°";

    [Category("Attitude")]
    [DisplayName("Pitch")]
    public string Pitch => $"{MruOpvtHssHr.Pitch.DecimalDegrees:F3}°";

    [Category("Attitude")]
    [DisplayName("Roll")]
    public string Roll => $"{MruOpvtHssHr.Roll.DecimalDegrees:F3}°";

    [Category("Gyro")]
    [DisplayName("GyroX")]
    public string GyroX => $"{MruOpvtHssHr.GyroX.DegreesPerSecond:F3}°/s";

    [Category("Gyro")]
    [DisplayName("GyroY")]
    public string GyroY => $"{MruOpvtHssHr.GyroY.DegreesPerSecond:F3}°/s";

    [Category("Gyro")]
    [DisplayName("GyroZ")]
    public string GyroZ => $"{MruOpvtHssHr.GyroZ.DegreesPerSecond:F3}°/s";

    [Category("Acc")]
    [DisplayName("AccX")]
    public string AccX => $"{MruOpvtHssHr.AccX.MetresPerSecond2:F3}m/s^2";

    [Category("Acc")]
    [DisplayName("AccY")]
    public string AccY => $"{MruOpvtHssHr.AccY.MetresPerSecond2:F3}m/s^2";

    [Category("Acc")]
    [DisplayName("AccZ")]
    public string AccZ => $"{MruOpvtHssHr.AccZ.MetresPerSecond2:F3}m/s^2";

    /// <summary>
    /// Status rows without a format specifier rely on the value's own string conversion.
    /// </summary>
    [Category("Status")]
    [DisplayName("UnitStatus")]
    public string UnitStatus => $"{MruOpvtHssHr.UnitStatus}";

    [Category("Status")]
    [DisplayName("SupplyVoltage")]
    public string SupplyVoltage => $"{MruOpvtHssHr.SupplyVoltage} V DC";

    [Category("Status")]
    [DisplayName("GNSS Info 1")]
    public string GnssInfo1 => $"{MruOpvtHssHr.GnssInfo1}";

    [Category("Status")]
    [DisplayName("GNSS Info 2")]
    public string GnssInfo2 => $"{MruOpvtHssHr.GnssInfo2}";

    [Category("Status")]
    [DisplayName("Num Satellites")]
    public string NumSatellites => $"{MruOpvtHssHr.NumSatellites}";

    /// <summary>
    /// TotalMilliseconds is a double printed with no rounding, so a 12.5 ms latency shows as 12.5
    /// ms.
    /// </summary>
    [Category("Status")]
    [DisplayName("Velocity Latency")]
    public string VelocityLatency => $"{MruOpvtHssHr.VelocityLatency.TotalMilliseconds} ms";

    [Category("Status")]
    [DisplayName("Heading Latency")]
    public string HeadingLatency => $"{MruOpvtHssHr.HeadingLatency.TotalMilliseconds} ms";

    [Category("Status")]
    [DisplayName("Position Latency")]
    public string PositionLatency => $"{MruOpvtHssHr.PositionLatency.TotalMilliseconds} ms";

    [Category("Status")]
    [DisplayName("Additional Velocity Latency")]
    public string AdditionalVelocityLatency => $"{MruOpvtHssHr.AdditionalVelocityLatency.TotalMilliseconds} ms";

    [Category("Status")]
    [DisplayName("PBar")]
    public string PBar => $"{MruOpvtHssHr.PBar} Pa";

    [Category("Status")]
    [DisplayName("HBar")]
    public string HBar => $"{MruOpvtHssHr.HBar.Metres} m";

    /// <summary>
    /// Coordinates keep seven decimals, so 48.12345678 becomes 48.1234568°.
    /// </summary>
    [Category("Position")]
    [DisplayName("Latitude")]
    public string Latitude => $"{MruOpvtHssHr.Latitude.DecimalDegrees:F7}°";

    [Category("Position")]
    [DisplayName("Longitude")]
    public string Longitude => $"{MruOpvtHssHr.Longitude.DecimalDegrees:F7}°";

    [Category("Position")]
    [DisplayName("Altitude")]
    public string Altitude => $"{MruOpvtHssHr.Altitude.Metres:F3}m";

    [Category("Speed")]
    [DisplayName("East")]
    public string EastSpeed => $"{MruOpvtHssHr.EastSpeed.MetresPerSecond:F3}m/s";

    [Category("Speed")]
    [DisplayName("North")]
    public string NorthSpeed => $"{MruOpvtHssHr.NorthSpeed.MetresPerSecond:F3}m/s";

    [Category("Speed")]
    [DisplayName("Vertical")]
    public string VerticalSpeed => $"{MruOpvtHssHr.VerticalSpeed.MetresPerSecond:F3}m/s";

    [Category("Motion")]
    [DisplayName("Heave")]
    public string Heave => $"{MruOpvtHssHr.Heave.Metres:F3}m";

    [Category("Motion")]
    [DisplayName("Surge")]
    public string Surge => $"{MruOpvtHssHr.Surge.Metres:F3}m";

    [Category("Motion")]
    [DisplayName("Sway")]
    public string Sway => $"{MruOpvtHssHr.Sway.Metres:F3}m";

    [Category("Motion")]
    [DisplayName("Heave Velocity")]
    public string HeaveVelocity => $"{MruOpvtHssHr.HeaveVelocity.MetresPerSecond:F3}m/s";

    [Category("Motion")]
    [DisplayName("Surge Velocity")]
    public string SurgeVelocity => $"{MruOpvtHssHr.SurgeVelocity.MetresPerSecond:F3}m/s";

    [Category("Motion")]
    [DisplayName("Sway Velocity")]
    public string SwayVelocity => $"{MruOpvtHssHr.SwayVelocity.MetresPerSecond:F3}m/s";

    /// <summary>
    /// GNSS rows reuse labels from Position and Speed; the Category attribute is what keeps the two
    /// Latitude rows apart in a grouped view.
    /// </summary>
    [Category("GNSS")]
    [DisplayName("Latitude")]
    public string LatitudeGnss => $"{MruOpvtHssHr.LatitudeGnss.DecimalDegrees:F7}°";

    [Category("GNSS")]
    [DisplayName("Longitude")]
    public string LongitudeGnss => $"{MruOpvtHssHr.LongitudeGnss.DecimalDegrees:F7}°";

    [Category("GNSS")]
    [DisplayName("Altitude")]
    public string AltitudeGnss => $"{MruOpvtHssHr.AltitudeGnss.Metres:F3}m";

    [Category("GNSS")]
    [DisplayName("Horizontal")]
    public string HorizontalSpeedGnss => $"{MruOpvtHssHr.HorizontalSpeedGnss.MetresPerSecond:F3}m/s";

    [Category("GNSS")]
    [DisplayName("Track over Ground")]
    public string TrackOverGround => $"{MruOpvtHssHr.TrackOverGroundGnss.DecimalDegrees:F3}°";

    [Category("GNSS")]
    [DisplayName("Vertical")]
    public string VerticalSpeedGnss => $"{MruOpvtHssHr.VerticalSpeedGnss.MetresPerSecond:F3}m/s";

    [Category("GNSS")]
    [DisplayName("Heading")]
    public string GnssHeading => $"{MruOpvtHssHr.GnssHeading.DecimalDegrees:F3}°";
}
