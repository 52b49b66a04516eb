/*
 * Parses one comma-split navigation sentence into typed values for UTC time, position, error
 * ellipse, depth, attitude, velocity and their status flags, then hands them on as observation
 * objects. The constructor runs ExtractFields, which turns the fixed-position fields into units
 * through the Parse helpers and leaves each value Invalid when its field is empty or not numeric.
 * Create builds the sentence first and only then sets SystemTime, because the time depends on the
 * parsed UTC time of day. The To*Observation methods repackage the parsed values, changing sign
 * conventions where needed, for each kind of observable.
 */
using System;
using System.Globalization;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Geodetics;


namespace ElleVo.NavViewCore.Observations
{
    public class PsonNav : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// Each value is the index of that field in the split array. ExtractFields reads indices up
        /// to 22, so the array must hold at least 23 entries or an index error is thrown.
        /// </summary>
        public enum MessageFields
        {
            Header = 0,                   // $A1Nav
            UtcTime = 1,                     // hhmmss.S
            Latitude = 2,                    // llll.llllllll
            NSHemisphere = 3,                // {N/S}
            Longitude = 4,                   // yyyyy.yyyyyyyy
            EWHemisphere = 5,                // {E/W}
            ErrorEllipseMajor = 6,           // semi-major axis (m)
            ErrorEllipseMinor = 7,           // semi-minor axis (m)
            ErrorEllipseDir = 8,             // semi-major direction, +ve = clockwise from north (degrees)
            PositionStatus = 9,              // A = Valid
            Depth = 10,                      // m
            DepthStdDev = 11,                // std dev (m)
     
            Roll = 12,                       // degrees (dec)
            Pitch = 13,                      // degrees (dec)
            Heading = 14,                    // degrees (dec)
            HeadingStdDev = 15,              // degrees (dec)
            OrientationStatus = 16,          // A = Valid
            SensorStatus = 17,
     
            NorthVelocity = 18,              // m/s
            EastVelocity = 19,               // m/s
            DownVelocity = 20,               // m/s
            HorizVelocityStdDev = 21,        // m/s
            VelocityStatus = 22,               // A = Velocity Valid
     
            /// <summary>
            /// This is the field count, not a field index.
            /// </summary>
            MaxLength = 23,
        }



        public PsonNav(TimeSpan systemTime, string[] fields) 
            : base( systemTime )
        {
            this.ExtractFields(fields);
        }

        public static PsonNav Create(string[] fields, DateTime pivotDate)
        {
            // Passes zero as the system time for now, because SystemTime can only be worked out
            // after the fields give the UTC time of day.
            var self = new PsonNav(TimeSpan.Zero, fields);
            // The time of day is combined with pivotDate to get a full UTC date and time, which is
            // then converted to system time.
            var utc = TimeController.UtcDateTimeFromUtcTimeOfDay(self.UtcTimeOfDay, pivotDate);
            self.SystemTime = TimeController.SystemFromUtc(utc);
            return self;
        }

        private void ExtractFields(string[] fields)
        {
            // Fields of five characters or fewer leave UtcTimeOfDay at zero. "123456" gives 12 h
            // 34 min 56 s.
            if (fields[(int)MessageFields.UtcTime].Length > 5)
            {
                int base60_a = int.Parse(fields[(int)MessageFields.UtcTime].Substring(0, 2));
                int base60_b = int.Parse(fields[(int)MessageFields.UtcTime].Substring(2, 2));
                int base60_c = int.Parse(fields[(int)MessageFields.UtcTime].Substring(4, 2));
                // The digits after the dot are a decimal fraction of a second, so "123456.5" gives
                // 500 ms; a time with no fraction gives 0 ms.
                int base10_a = fields[(int)MessageFields.UtcTime].Length > 7 ? (int)Math.Round(double.Parse("0" + fields[(int)MessageFields.UtcTime].Substring(6), CultureInfo.InvariantCulture) * 1000.0) : 0;
                UtcTimeOfDay = new TimeSpan(0, base60_a, base60_b, base60_c, base10_a);
            }
            
            // The latitude is ddmm.mmmm with two degree digits. "4530.5" gives 45 + 30.5/60 =
            // 45.508333°. Shorter fields leave Latitude at its default.
            if (fields[(int)MessageFields.Latitude].Length >= 5)
            {
                int base10_a = int.Parse(fields[(int)MessageFields.Latitude].Substring(0, 2));
                double base10_b = double.Parse(fields[(int)MessageFields.Latitude].Substring(2), CultureInfo.InvariantCulture);
                Latitude = Latitude.FromDegrees(base10_a + (base10_b / 60.0));
                // Only an exact "S" makes the value negative. Any other hemisphere text leaves it
                // north.
                if (fields[(int)MessageFields.NSHemisphere] == "S") { Latitude *= -1.0; }
            }

            if (fields[(int)MessageFields.Longitude].Length >= 6)
            {
                // Longitude has three degree digits. "12015.0" gives 120 + 15/60 = 120.25°, which
                // "W" then makes -120.25°.
                int base10_a = int.Parse(fields[(int)MessageFields.Longitude].Substring(0, 3));
                double base10_b = double.Parse(fields[(int)MessageFields.Longitude].Substring(3), CultureInfo.InvariantCulture);
                Longitude = Longitude.FromDegrees(base10_a + (base10_b / 60.0));
                if (fields[(int)MessageFields.EWHemisphere] == "W") { Longitude *= -1.0; }
            }

            // The ellipse axes and depth are in metres and the direction is in degrees. Each one
            // that is empty or not numeric becomes Invalid instead of throwing.
            ErrorEllipseMajor = ParseLength(fields[(int)MessageFields.ErrorEllipseMajor]);
            ErrorEllipseMinor = ParseLength(fields[(int)MessageFields.ErrorEllipseMinor]);
            ErrorEllipseDirection = ParseAngle(fields[(int)MessageFields.ErrorEllipseDir]);
            // Status fields are kept as raw strings. The Is*Valid properties test them for exactly
            // "A".
            PositionStatus = fields[(int)MessageFields.PositionStatus];

            Depth = ParseLength(fields[(int)MessageFields.Depth]);
            DepthStdDev = ParseLength(fields[(int)MessageFields.DepthStdDev]);

            Roll = ParseAngle(fields[(int)MessageFields.Roll]);
            Pitch = ParseAngle(fields[(int)MessageFields.Pitch]);
            Heading = ParseAngle(fields[(int)MessageFields.Heading]);
            HeadingStdDev = ParseAngle(fields[(int)MessageFields.HeadingStdDev]);
            OrientationStatus = fields[(int)MessageFields.OrientationStatus];
            SensorStatus = fields[(int)MessageFields.SensorStatus];

            NorthVelocity = ParseSpeed(fields[(int)MessageFields.NorthVelocity]);
            EastVelocity = ParseSpeed(fields[(int)MessageFields.EastVelocity]);
            DownVelocity = ParseSpeed(fields[(int)MessageFields.DownVelocity]);
            HorizVelocityStdDev = ParseSpeed(fields[(int)MessageFields.HorizVelocityStdDev]);
            VelocityStatus = fields[(int)MessageFields.VelocityStatus];
        }

        /// <summary>
        /// Returns Length.Invalid for an empty or non-numeric value; parsing uses the invariant
        /// culture.
        /// </summary>
        private Length ParseLength(string value)
        {
            if ((value.Length > 0) && (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double val)))
            {
                return Length.FromMetres(val);
            }
            else
            {
                return Length.Invalid;
            }
        }

        /// <summary>
        /// Works like ParseLength, but reads degrees and gives Angle.Invalid for empty or
        /// non-numeric text.
        /// </summary>
        private Angle ParseAngle(string value)
        {
            if ((value.Length > 0) && (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double val)))
            {
                return Angle.FromDegrees(val);
            }
            else
            {
                return Angle.Invalid;
            }
        }

        /// <summary>
        /// Works like ParseLength, but reads metres per second and gives Speed.Invalid for empty or
        /// non-numeric text.
        /// </summary>
        private Speed ParseSpeed(string value)
        {
            if ((value.Length > 0) && (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double val)))
            {
                return Speed.FromMetersPerSecond(val);
            }
            else
            {
                return Speed.Invalid;
            }
        }

        /// <summary>
        /// Worked out again on every read from the time of day alone, with no pivot date, unlike
        /// the calculation in Create.
        /// </summary>
        public DateTime MessageUtc { get { return TimeController.UtcDateTimeFromUtcTimeOfDay( UtcTimeOfDay); } }

        public TimeSpan UtcTimeOfDay { get; private set; }

        public Latitude Latitude { get; private set; }

        public Longitude Longitude { get; private set; }

        public Length ErrorEllipseMajor { get; private set; }
        
        public Length ErrorEllipseMinor { get; private set; }

        public Angle ErrorEllipseDirection { get; private set; }

        public string PositionStatus { get; private set; }

        /// <summary>
        /// Any other value, including lowercase "a" or an empty field, counts as not valid.
        /// </summary>
        public bool IsPositionValid { get { return this.PositionStatus == "A"; } }

        public Length Depth { get; private set; }

        public Length DepthStdDev { get; private set; }

        public Angle Roll { get; private set; }

        public Angle Pitch { get; private set; }

        public Angle Heading { get; private set; }

        public Angle HeadingStdDev { get; private set; }

        public string OrientationStatus { get; private set; }

        public bool IsOrientationValid { get { return this.OrientationStatus == "A"; } }

        public string SensorStatus { get; private set; }

        public Speed NorthVelocity { get; private set; }

        public Speed EastVelocity { get; private set; }

        public Speed DownVelocity { get; private set; }

        public Speed HorizVelocityStdDev { get; private set; }

        public string VelocityStatus { get; private set; }

        public bool IsVelocityValid { get { return this.VelocityStatus == "A"; } }

        #region ISentenceObservable Methods

        /// <summary>
        /// Each read makes a new view model around this sentence.
        /// </summary>
        public override DataSentenceViewModel ViewModel
        {
            get { return new PsonNavViewModel(this); }
        }


        #endregion

        #region IGeographicObservable

        public Geographic2DObservation ToGeographic2DObservation(IGeographic2DCrs sourceCrs)
        {
            // Turns the ellipse axes and direction into standard deviations and an area, which the
            // observation uses in place of the raw ellipse.
            new ErrorEllipse(ErrorEllipseMajor, ErrorEllipseMinor, ErrorEllipseDirection, null).ToStdDev(out var semiMajor, out var semiMinor, out var area);
            // The sentence has no datum of its own, so the position is labelled with the CRS code
            // of the sourceCrs passed in.
            return new Geographic2DObservation(ActualSystemTime, new Geographic2D(Latitude, Longitude, sourceCrs.Geog2DCrsCode), semiMinor, semiMajor, area);
        }

        #endregion

        #region IElevationObservable

        public ElevationObservation ToElevationObservation()
        {
            // Depth is positive downward. Inverse makes it an up-positive elevation, so a depth of
            // 12 m becomes an elevation of -12 m. The depth standard deviation is passed
            // unchanged.
            return new ElevationObservation(ActualSystemTime, Depth.Inverse(), DepthStdDev);
        }

        #endregion

        #region IHeadingObservable

        public HeadingObservation ToHeadingObservation()
        {
            // Heading and its standard deviation are passed through in degrees as parsed, Invalid
            // values included.
            return new HeadingObservation(ActualSystemTime, Heading, HeadingStdDev);
        }

        #endregion

        #region IPitchRollObservable

        public PitchRollObservation ToPitchRollObservation()
        {
            // Pitch comes before roll here, which is the reverse of their order in the sentence.
            return new PitchRollObservation(ActualSystemTime, Pitch, Roll);
        }

        #endregion

        #region IVelocityHorizontalObservable
        
        public VelocityHorizontalObservation ToVelocityHorizontalObservation()
        {
            // East comes before north in the arguments. The single horizontal standard deviation
            // is used for both components.
            return new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.World, EastVelocity, NorthVelocity, HorizVelocityStdDev, HorizVelocityStdDev);
        }

        #endregion

        #region IVelocityVerticalObservable

        public VelocityVerticalObservation ToVelocityVerticalObservation()
        {
            // The down velocity is inverted so the vertical observation is positive upward.
            return new VelocityVerticalObservation(ActualSystemTime, DownVelocity.Inverse());
        }

        #endregion


        #region ILinearVelocityObservable

        public LinearVelocityObservation ToLinearVelocityObservation()
        {
            // The vertical standard deviation is Speed.Zero because the sentence gives an
            // uncertainty only for horizontal velocity.
            return new LinearVelocityObservation(ActualSystemTime, ReferenceFrame.World, 
                                                 EastVelocity, NorthVelocity, DownVelocity.Inverse(), 
                                                 HorizVelocityStdDev, HorizVelocityStdDev, Speed.Zero);
        }

        #endregion
    }
}
