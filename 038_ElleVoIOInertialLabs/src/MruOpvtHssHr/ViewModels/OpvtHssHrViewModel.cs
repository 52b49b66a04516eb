/*
 * Presents the same MruOpvtHssHr sentence as a second display view, with different grouping, finer
 * coordinate precision and extra magnetic-field, temperature and pressure rows. Update accepts
 * only sentences of that type and stores them. Each getter re-reads the stored sentence through a
 * cast and formats one field with its unit. Attitude, angular rate and acceleration use two
 * decimals, distances and speeds three, and coordinates nine.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr.ViewModels;

[DisplayName("OPVT HSSHR")]
internal class OpvtHssHrViewModel : DataSentenceViewModel
{
    /// <summary>
    /// The base class keeps the sentence as DataSentence, which all getters read.
    /// </summary>
    public OpvtHssHrViewModel(MruOpvtHssHr mruOpvt) : base(mruOpvt)
    {
    }

    /// <summary>
    /// The type pattern both filters and casts: null and any other sentence type fail it, leaving
    /// the last accepted sentence on display.
    /// </summary>
    public override void Update(DataSentence dataSentence)
    {   
        if (dataSentence is not MruOpvtHssHr data)
        {
            return;
        }

        DataSentence = data;
    }

    /// <summary>
    /// Browsable(false) keeps Name out of property-grid listings while the override still supplies
    /// the fixed label.
    /// </summary>
    [Browsable(false)]
    public override string Name => "OPVT HSSHR";

    /// <summary>
    /// Evaluated again on each read; because Update stores only this type, the cast matches what
    /// was accepted.
    /// </summary>
    private MruOpvtHssHr MruOpvtHssHr => DataSentence as MruOpvtHssHr;

    /// <summary>
    /// Attitude rows carry no Category, so they appear apart from the grouped sections; F2 turns
    /// 12.3456 into 12.35 °.
    /// </summary>
    [DisplayName("Heading")]
    public string Heading => $"{MruOpvtHssHr.Heading.DecimalDegrees:F2} °";

    [DisplayName("Pitch")]
    public string Pitch => $"{MruOpvtHssHr.Pitch.DecimalDegrees:F2} °";

    [DisplayName("Roll")]
    public string Roll => $"{MruOpvtHssHr.Roll.DecimalDegrees:F2} °";

    /// <summary>
    /// Angular rates also use two decimals and carry a degrees-per-second suffix.
    /// </summary>
    [Category("Angular Rate")]
    [DisplayName("Gyro X")]
    public string GyroX => $"{MruOpvtHssHr.GyroX.DegreesPerSecond:F2} °/s";

    [Category("Angular Rate")]
    [DisplayName("Gyro Y")]
    public string GyroY => $"{MruOpvtHssHr.GyroY.DegreesPerSecond:F2} °/s";

    [Category("Angular Rate")]
    [DisplayName("Gyro Z")]
    public string GyroZ => $"{MruOpvtHssHr.GyroZ.DegreesPerSecond:F2} °/s";

    /// <summary>
    /// Acceleration and magnetic rows share the X, Y and Z labels, and their Category keeps them
    /// distinct.
    /// </summary>
    [Category("Linear Acceleration")]
    [DisplayName("X")]
    public string AccX => $"{MruOpvtHssHr.AccX.MetresPerSecond2:F2} m/s^2";

    [Category("Linear Acceleration")]
    [DisplayName("Y")]
    public string AccY => $"{MruOpvtHssHr.AccY.MetresPerSecond2:F2} m/s^2";

    [Category("Linear Acceleration")]
    [DisplayName("Z")]
    public string AccZ => $"{MruOpvtHssHr.AccZ.MetresPerSecond2:F2} m/s^2";

    /// <summary>
    /// Magnetic components print with two decimals and no unit text.
    /// </summary>
    [Category("Magnetic Field")]
    [DisplayName("X")]
    public string MagX => $"{MruOpvtHssHr.MagX:F2}";

    [Category("Magnetic Field")]
    [DisplayName("Y")]
    public string MagY => $"{MruOpvtHssHr.MagY:F2}";

    [Category("Magnetic Field")]
    [DisplayName("Z")]
    public string MagZ => $"{MruOpvtHssHr.MagZ:F2}";

    [Category("Status")]
    [DisplayName("Unit Status")]
    public string UnitStatus => $"{MruOpvtHssHr.UnitStatus}";
        
    [Category("Status")]
    [DisplayName("Supply Voltage")]
    public string SupplyVoltage => $"{MruOpvtHssHr.SupplyVoltage:F2} V";
        
    /// <summary>
    /// Temperature keeps one decimal, so 23.46 shows as 23.5 °C.
    /// </summary>
    [Category("Status")]
    [DisplayName("Temperature")]
    public string Temperature => $"{MruOpvtHssHr.Temperature:F1} °C";

    /// <summary>
    /// Nine decimals here, against seven in the MRU view, so 48.1234567891 becomes 48.123456789 °.
    /// </summary>
    [Category("Position")]
    [DisplayName("Latitude")]
    public string Latitude => $"{MruOpvtHssHr.Latitude.DecimalDegrees:F9} °";
        
    [Category("Position")]
    [DisplayName("Longitude")]
    public string Longitude => $"{MruOpvtHssHr.Longitude.DecimalDegrees:F9} °";
        
    [Category("Position")]
    [DisplayName("Altitude")]
    public string Altitude => $"{MruOpvtHssHr.Altitude.Metres:F3} m";

    /// <summary>
    /// Speeds and distances keep three decimals, so 1.23456 m/s shows as 1.235 m/s.
    /// </summary>
    [Category("Speed")]
    [DisplayName("East")]
    public string EastSpeed => $"{MruOpvtHssHr.EastSpeed.MetresPerSecond:F3} m/s";

    [Category("Speed")]
    [DisplayName("North")]
    public string NorthSpeed => $"{MruOpvtHssHr.NorthSpeed.MetresPerSecond:F3} m/s";

    [Category("Speed")]
    [DisplayName("Vertical")]
    public string VerticalSpeed => $"{MruOpvtHssHr.VerticalSpeed.MetresPerSecond:F3} m/s";

    [Category("Motion")]
    [DisplayName("Heave")]
    public string Heave => $"{MruOpvtHssHr.Heave.Metres:F3} m";

    [Category("Motion")]
    [DisplayName("Surge")]
    public string Surge => $"{MruOpvtHssHr.Surge.Metres:F3} m";

    [Category("Motion")]
    [DisplayName("Sway")]
    public string Sway => $"{MruOpvtHssHr.Sway.Metres:F3} m";
        
    [Category("Velocity")]
    [DisplayName("Heave")]
    public string HeaveVelocity => $"{MruOpvtHssHr.HeaveVelocity.MetresPerSecond:F3} m/s";
        
    [Category("Velocity")]
    [DisplayName("Surge")]
    public string SurgeVelocity => $"{MruOpvtHssHr.SurgeVelocity.MetresPerSecond:F3} m/s";
        
    [Category("Velocity")]
    [DisplayName("Sway")]
    public string SwayVelocity => $"{MruOpvtHssHr.SwayVelocity.MetresPerSecond:F3} m/s";
        
    [Category("GNSS Position")]
    [DisplayName("Latitude")]
    public string LatitudeGnss => $"{MruOpvtHssHr.LatitudeGnss.DecimalDegrees:F9} °";
        
    [Category("GNSS Position")]
    [DisplayName("Longitude")]
    public string LongitudeGnss => $"{MruOpvtHssHr.LongitudeGnss.DecimalDegrees:F9} °";

    [Category("GNSS Position")]
    [DisplayName("Altitude")]
    public string AltitudeGnss => $"{MruOpvtHssHr.AltitudeGnss.Metres:F3} m";
        
    [Category("GNSS Speed")]
    [DisplayName("Horizontal")]
    public string HorizontalSpeedGnss => $"{MruOpvtHssHr.HorizontalSpeedGnss.MetresPerSecond:F3} m/s";

    [Category("GNSS Speed")]
    [DisplayName("Track over Ground")]
    public string TrackOverGroundGnss => $"{MruOpvtHssHr.TrackOverGroundGnss.DecimalDegrees:F3} °";

    [Category("GNSS Speed")]
    [DisplayName("Vertical")]
    public string VerticalSpeedGnss => $"{MruOpvtHssHr.VerticalSpeedGnss.MetresPerSecond:F3}m/s";
        
    /// <summary>
    /// Formatting of the time of week is left to the ToReadableString extension imported above.
    /// </summary>
    [Category("Status")]
    [DisplayName("GPS Time of Week")]
    public string GpsTimeOfWeek => MruOpvtHssHr.GpsTimeOfWeek.ToReadableString();
        
    /// <summary>
    /// These status rows use plain ToString with no unit.
    /// </summary>
    [Category("Status")]
    [DisplayName("GNSS Info 1")]
    public string GnssInfo1 => MruOpvtHssHr.GnssInfo1.ToString();

    [Category("Status")]
    [DisplayName("GNSS Info 2")]
    public string GnssInfo2 => MruOpvtHssHr.GnssInfo2.ToString();

    [Category("Status")]
    [DisplayName("Num Satellites")]
    public string NumSatellites => MruOpvtHssHr.NumSatellites.ToString();

    /// <summary>
    /// TotalMilliseconds prints with no rounding, so a 2.5 ms latency shows as 2.5 ms.
    /// </summary>
    [Category("Latency")]
    [DisplayName("Position")]
    public string PositionLatency => $"{MruOpvtHssHr.PositionLatency.TotalMilliseconds} ms";
        
    [Category("Latency")]
    [DisplayName("Velocity")]
    public string VelocityLatency => $"{MruOpvtHssHr.VelocityLatency.TotalMilliseconds} ms";
        
    [Category("Latency")]
    [DisplayName("Additional Velocity")]
    public string AdditionalVelocityLatency => $"{MruOpvtHssHr.AdditionalVelocityLatency.TotalMilliseconds} ms";
        
    [Category("Latency")]
    [DisplayName("Heading")]
    public string HeadingLatency => $"{MruOpvtHssHr.HeadingLatency.TotalMilliseconds} ms";

    /// <summary>
    /// PBar is shown through its Pascals value and HBar through its Metres value, neither with a
    /// format specifier.
    /// </summary>
    [Category("Pressure")]
    [DisplayName("PBar")]
    public string PBar => $"{MruOpvtHssHr.PBar.Pascals} Pa";

    [Category("Pressure")]
    [DisplayName("HBar")]
    public string HBar => $"{MruOpvtHssHr.HBar.Metres} m";
}
