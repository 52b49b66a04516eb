/*
 * Turns an Inertial Labs OPVT data sentence into a set of read-only display strings, one property
 * per measured value. The base class is given the first sentence at construction, and each later
 * Update swaps in a newer one. The attributes from System.ComponentModel let a property grid group
 * the strings under category headings with friendly labels. No value is cached: every getter reads
 * the current sentence through the private MruOpvt property and formats it when it is called, so
 * the grid shows the latest data when it next reads the properties.
 */
using System;
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Time;

namespace ElleVo.IO.InertialLabs.MruOpvt.ViewModels
{
    /// <summary>
    /// The class-level display name is the title the property grid uses for this object.
    /// </summary>
    [DisplayName( "OPVT" )]
    class OpvtViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// The sentence is handed straight to the base class, which stores it as DataSentence.
        /// Every getter below reads it back from there.
        /// </summary>
        public OpvtViewModel( MruOpvt mruOpvt ) : base( mruOpvt )
        {
        }

        /// <summary>
        /// A sentence of any other type is ignored, and the previous OPVT values stay in place.
        /// </summary>
        public override void Update( DataSentence dataSentence )
        {
            // The pattern match tests the type and casts in one step, so only an MruOpvt is ever
            // stored.
            if ( dataSentence is MruOpvt mruOpvt )
            {
                DataSentence = mruOpvt;
            }
        }

        /// <summary>
        /// Hidden from the grid, so that only the measurement strings are listed.
        /// </summary>
        [Browsable( false )]
        public override string Name => "OPVT";

        /// <summary>
        /// The "as" cast gives null if DataSentence is not an MruOpvt. Every getter dereferences
        /// it, so DataSentence must hold an MruOpvt whenever a property is read.
        /// </summary>
        private MruOpvt MruOpvt => DataSentence as MruOpvt;


        /// <summary>
        /// This property has no Category, so it sits outside the named groups. The F2 format keeps
        /// two decimals in the current culture, so 12.3456 degrees shows as "12.35 °".
        /// </summary>
        [DisplayName("Heading")]
        public string Heading => String.Format($"{MruOpvt.Heading.DecimalDegrees:F2} °");

        [DisplayName( "Pitch" ) ]
        public string Pitch => String.Format( $"{MruOpvt.Pitch.DecimalDegrees:F2} °" );

        [DisplayName( "Roll" ) ]
        public string Roll => String.Format( $"{MruOpvt.Roll.DecimalDegrees:F2} °" );

        /// <summary>
        /// Properties that share a Category are grouped together. This is why several properties
        /// can all be labelled "X", "Y" or "Z" and still be told apart.
        /// </summary>
        [Category("Angular Rate")]
        [DisplayName( "Gyro X" )]
        public string GyroX => String.Format( $"{MruOpvt.GyroX.DegreesPerSecond:F2} °/s" );

        [Category("Angular Rate")]
        [DisplayName( "Gyro Y" ) ]
        public string GyroY => String.Format($"{MruOpvt.GyroY.DegreesPerSecond:F2} °/s");

        [Category("Angular Rate")]
        [DisplayName( "Gyro Z" ) ]
        public string GyroZ => String.Format($"{MruOpvt.GyroZ.DegreesPerSecond:F2} °/s");

        [Category("Linear Acceleration")]
        [DisplayName( "X" ) ]
        public string AccX => String.Format( $"{MruOpvt.AccX.MetresPerSecond2:F2} m/s^2" );

        [Category("Linear Acceleration")]
        [DisplayName( "Y" ) ]
        public string AccY => String.Format( $"{MruOpvt.AccY.MetresPerSecond2:F2} m/s^2" );

        [Category("Linear Acceleration")]
        [DisplayName( "Z" ) ]
        public string AccZ => String.Format( $"{MruOpvt.AccZ.MetresPerSecond2:F2} m/s^2" );

        /// <summary>
        /// The magnetic field values are formatted as plain numbers with two decimals and no unit
        /// suffix.
        /// </summary>
        [Category("Magnetic Field")]
        [DisplayName("X")]
        public string MagX => String.Format($"{MruOpvt.MagX:F2}");

        [Category("Magnetic Field")]
        [DisplayName("Y")]
        public string MagY => String.Format($"{MruOpvt.MagY:F2}");

        [Category("Magnetic Field")]
        [DisplayName("Z")]
        public string MagZ => String.Format($"{MruOpvt.MagZ:F2}");

        /// <summary>
        /// With no format specifier, the status value is shown with its own default ToString text.
        /// </summary>
        [Category( "Status" ) ]
        [DisplayName( "Unit Status" ) ]
        public string UnitStatus => String.Format( $"{MruOpvt.UnitStatus}" );

        [Category( "Status" ) ]
        [DisplayName( "Supply Voltage" ) ]
        public string SupplyVoltage => String.Format( $"{MruOpvt.SupplyVoltage:F2} V" );

        [Category( "Status" ) ]
        [DisplayName( "Temperature" ) ]
        public string Temperature => String.Format( $"{MruOpvt.Temperature:F1} °C" );

        /// <summary>
        /// Nine decimals are used for latitude and longitude, so 51.5 shows as "51.500000000 °".
        /// </summary>
        [Category( "Position" ) ]
        [DisplayName( "Latitude" ) ]
        public string Latitude => String.Format( $"{MruOpvt.Latitude.DecimalDegrees:F9} °" );

        [Category( "Position" ) ]
        [DisplayName( "Longitude" ) ]
        public string Longitude => String.Format( $"{MruOpvt.Longitude.DecimalDegrees:F9} °" );

        [Category( "Position" ) ]
        [DisplayName( "Altitude" ) ]
        public string Altitude => String.Format( $"{MruOpvt.Altitude.Metres:F3} m" );

        [Category( "Speed" ) ]
        [DisplayName( "East" ) ]
        public string EastSpeed => String.Format( $"{MruOpvt.EastSpeed.MetresPerSecond:F3} m/s" );

        [Category( "Speed" ) ]
        [DisplayName( "North" ) ]
        public string NorthSpeed => String.Format( $"{MruOpvt.NorthSpeed.MetresPerSecond:F3} m/s" );

        [Category( "Speed" ) ]
        [DisplayName( "Vertical" ) ]
        public string VerticalSpeed => String.Format( $"{MruOpvt.VerticalSpeed.MetresPerSecond:F3} m/s" );

        [Category( "Motion" ) ]
        [DisplayName( "Heave" ) ]
        public string Heave => String.Format( $"{MruOpvt.Heave.Metres:F3} m" );

        [Category( "GNSS Position" ) ]
        [DisplayName( "Latitude" ) ]
        public string LatitudeGnss => String.Format($"{MruOpvt.LatitudeGnss.DecimalDegrees:F9} °");

        [Category( "GNSS Position" ) ]
        [DisplayName( "Longitude" ) ]
        public string LongitudeGnss => String.Format($"{MruOpvt.LongitudeGnss.DecimalDegrees:F9} °");

        [Category("GNSS Position")]
        [DisplayName("Altitude")]
        public string AltitudeGnss => String.Format($"{MruOpvt.AltitudeGnss.Metres:F3} m");

        [Category( "GNSS Speed" ) ]
        [DisplayName( "East" ) ]
        public string HorizontalSpeedGnss => String.Format( $"{MruOpvt.HorizontalSpeedGnss.MetresPerSecond:F3} m/s" );

        [Category( "GNSS Speed" ) ]
        [DisplayName( "Track over Ground" ) ]
        public string TrackOverGroundGnss => String.Format( $"{MruOpvt.TrackOverGroundGnss.DecimalDegrees:F3} °" );

        [Category( "GNSS Speed" ) ]
        [DisplayName( "Vertical" ) ]
        public string VerticalSpeedGnss => String.Format( $"{MruOpvt.VerticalSpeedGnss.MetresPerSecond:F3} m/s" );

        /// <summary>
        /// Formatting is left to the ToReadableString extension from the common time library.
        /// </summary>
        [Category( "Status" ) ]
        [DisplayName( "GPS Time of Week" ) ]
        public string GpsTimeOfWeek => MruOpvt.GpsTimeOfWeek.ToReadableString();

        [Category( "Status" ) ]
        [DisplayName( "GNSS Info 1" ) ]
        public string GnssInfo1 => $"{MruOpvt.GnssInfo1}";

        [Category( "Status" ) ]
        [DisplayName( "GNSS Info 2" ) ]
        public string GnssInfo2 => $"{MruOpvt.GnssInfo2}";

        [Category( "Status" ) ]
        [DisplayName( "Num Satellites" ) ]
        public string NumSatellites => $"{MruOpvt.NumSatellites}";

        /// <summary>
        /// TotalMilliseconds is a double written without a format specifier, so fractional
        /// milliseconds appear at full precision, for example 12.5 gives "12.5 ms".
        /// </summary>
        [Category( "Latency" ) ]
        [DisplayName( "Position" ) ]
        public string PositionLatency => $"{MruOpvt.PositionLatency.TotalMilliseconds} ms";

        [Category( "Latency" ) ]
        [DisplayName( "Velocity" ) ]
        public string VelocityLatency => $"{MruOpvt.VelocityLatency.TotalMilliseconds} ms";

        /// <summary>
        /// The pressure values are also unformatted and keep full precision, followed by their
        /// unit.
        /// </summary>
        [Category( "Pressure" ) ]
        [DisplayName( "PBar" ) ]
        public string PBar => $"{MruOpvt.PBar.Pascals} Pa";

        [Category( "Pressure" ) ]
        [DisplayName( "HBar" ) ]
        public string HBar => $"{MruOpvt.HBar.Metres} m";

    }
}
