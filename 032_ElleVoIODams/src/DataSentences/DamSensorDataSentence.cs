/*
 * Turns one comma-split PLDAM sensor line into a read-only object whose properties hold the parsed
 * sensor readings. The constructor looks up each field by its position in the split array, using
 * the DamsInputV1Fields enum values as indexes. It converts each field with a small lambda that
 * never throws on bad text. Instead, a blank or unparseable field becomes an Invalid unit value,
 * NaN, false or a chosen default. ThisIsMe is the cheap prefix test used to recognise such a line
 * before building the object.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.Dams.DataSentences
{
    /// <summary>
    /// Describes the <![CDATA[ PLDAM - INPUT (SENSOR) ]]> data sentence
    /// </summary>
    public class DamsInputDataSentence : DataSentence
    {
        /// <summary>
        /// Reads the field as a plain number of degrees, so "12.5" becomes an Angle of 12.5
        /// degrees, and blank or non-numeric text gives Angle.Invalid.
        /// </summary>
        private Func<string, Angle> parseAngle = (s) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return Angle.Invalid;

            // double.TryParse is given the invariant culture, so a decimal point in the field is
            // read the same whatever the system's decimal separator is.
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double dCoordinate))
                return Angle.Invalid;

            return Angle.FromDegrees(dCoordinate);
        };
        /// <summary>
        /// Reads the field as metres, so "3.2" becomes a Length of 3.2 m, and blank or non-numeric
        /// text gives Length.Invalid.
        /// </summary>
        private Func<string, Length> parseLength = (s) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return Length.Invalid;

            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double dCoordinate))
                return Length.Invalid;

            return Length.FromMetres(dCoordinate);
        };
        /// <summary>
        /// NaN marks a missing or unreadable value, so a NaN check tells it apart from a real
        /// reading of zero.
        /// </summary>
        private Func<string, float> parseFloat = (s) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return float.NaN;

            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                return float.NaN;

            return f;
        };
        /// <summary>
        /// The caller supplies the fallback value. Unlike the other parsers, int.TryParse here is
        /// given no culture or style, so it uses the current culture's integer rules.
        /// </summary>
        private Func<string, int, int> parseInt = (s, def) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return def;

            if (!int.TryParse(s, out int i))
                return def;

            return i;
        };
        private Func<string, double> parseDouble = (s) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return double.NaN;

            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return double.NaN;

            return d;
        };
        /// <summary>
        /// The number is taken as degrees Celsius, and blank or bad text gives Temperature.Invalid.
        /// </summary>
        private Func<string, Temperature> parseTemperature = (s) =>
        {
            if (string.IsNullOrWhiteSpace(s))
                return Temperature.Invalid;

            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return Temperature.Invalid;

            return Temperature.FromCelcius(d);
        };

        /// <summary>
        /// A flag is true only when the field parses as the integer 1, so "1" and "01" give true
        /// while "0", "2", "yes" and a blank field all give false. This means a missing flag cannot
        /// be told apart from one that is off.
        /// </summary>
        private Func<string, bool> parseStatus = (s) =>
        {

            if (string.IsNullOrWhiteSpace(s))
                return false;

            return int.TryParse(s, out int v) && v == 1;
        };
        /// <summary>
        /// The split array must hold at least 31 entries, since indexes up to WaterTankFull (30)
        /// are read, otherwise an IndexOutOfRangeException is thrown. The systemTime and raw data
        /// bytes go to the base class unchanged.
        /// </summary>
        public DamsInputDataSentence(TimeSpan systemTime, string[] split, byte[] data) : base(systemTime, data)
        {
            LmsActive1 = parseStatus(split[(int)DamsInputV1Fields.LmsActive1]);
            LmsActive2 = parseStatus(split[(int)DamsInputV1Fields.LmsActive2]);
            LmsActive3 = parseStatus(split[(int)DamsInputV1Fields.LmsActive3]);
            CalibrationOk = parseStatus(split[(int)DamsInputV1Fields.CalibrationOk]);
            Pollution1 = parseFloat(split[(int)DamsInputV1Fields.Pollution1]);
            Pollution2 = parseFloat(split[(int)DamsInputV1Fields.Pollution2]);
            Pollution3 = parseFloat(split[(int)DamsInputV1Fields.Pollution3]);
            // -1 is the fallback, so a missing or non-numeric counter reads as -1 rather than 0.
            Counter = parseInt(split[(int)DamsInputV1Fields.Counter], -1);
            // Cable is kept as the raw field text with no parsing, so it may be empty.
            Cable = split[(int)DamsInputV1Fields.Cable];
            // Raw and filtered vertical and horizontal angles are all read as degrees.
            Vraw = parseAngle(split[(int)DamsInputV1Fields.RawVerticalAngle]);
            Vfilt = parseAngle(split[(int)DamsInputV1Fields.FilteredVerticalAngle]);
            Hraw = parseAngle(split[(int)DamsInputV1Fields.RawHorizontalAngle]);
            Hfilt = parseAngle(split[(int)DamsInputV1Fields.FilteredHorizontalAngle]);
            Quality = parseFloat(split[(int)DamsInputV1Fields.Quality]);
            Point1Valid = parseStatus(split[(int)DamsInputV1Fields.Point1Valid]);
            // The three points' X, Y and Z coordinates are read as metres, each next to its own
            // validity flag.
            X1 = parseLength(split[(int)DamsInputV1Fields.X1]);
            Y1 = parseLength(split[(int)DamsInputV1Fields.Y1]);
            Z1 = parseLength(split[(int)DamsInputV1Fields.Z1]);
            Point2Valid = parseStatus(split[(int)DamsInputV1Fields.Point2Valid]);
            X2 = parseLength(split[(int)DamsInputV1Fields.X2]);
            Y2 = parseLength(split[(int)DamsInputV1Fields.Y2]);
            Z2 = parseLength(split[(int)DamsInputV1Fields.Z2]);
            Point3Valid = parseStatus(split[(int)DamsInputV1Fields.Point3Valid]);
            X3 = parseLength(split[(int)DamsInputV1Fields.X3]);
            Y3 = parseLength(split[(int)DamsInputV1Fields.Y3]);
            Z3 = parseLength(split[(int)DamsInputV1Fields.Z3]);
            TemperatureDeg = parseTemperature(split[(int)DamsInputV1Fields.Temperature]);
            Humidity = parseFloat(split[(int)DamsInputV1Fields.Humidity]);
            WaterDetected = parseStatus(split[(int)DamsInputV1Fields.WaterDetected]);
            WaterTankFull = parseStatus(split[(int)DamsInputV1Fields.WaterTankFull]);

        }
        public bool LmsActive1 { get; }
        public bool LmsActive2 { get; }
        public bool LmsActive3 { get; }
        public bool CalibrationOk { get; }
        public float Pollution1 { get; }
        public float Pollution2 { get; }
        public float Pollution3 { get; }

        public int Counter { get; }
        public string Cable { get; }
        public Angle Vraw { get; }
        public Angle Vfilt { get; }
        public Angle Hraw { get; }
        public Angle Hfilt { get; }
        public float Quality { get; }
        public bool Point1Valid { get; }
        public Length X1 { get; }
        public Length Y1 { get; }
        public Length Z1 { get; }
        public bool Point2Valid { get; }
        public Length X2 { get; }
        public Length Y2 { get; }
        public Length Z2 { get; }
        public bool Point3Valid { get; }
        public Length X3 { get; }
        public Length Y3 { get; }
        public Length Z3 { get; }
        public Temperature TemperatureDeg { get; }
        public float Humidity { get; }
        public bool WaterDetected { get; }
        public bool WaterTankFull { get; }

        /// <summary>
        /// Only the "$PLDAM" prefix is tested, so a matching line may still have too few fields for
        /// the constructor.
        /// </summary>
        public static bool ThisIsMe(string input)
        {

            if (input.StartsWith("$PLDAM"))
                return true;

            return false;
        }

    }
    /// <summary>
    /// Each value is the position of its field in the split sentence. Index 0 (Id) holds the
    /// sentence tag and is not read by the constructor.
    /// </summary>
    public enum DamsInputV1Fields
    {
        Id = 0,
        LmsActive1 = 1,
        LmsActive2 = 2, 
        LmsActive3 = 3,
        CalibrationOk = 4,
        Pollution1 = 5,
        Pollution2 = 6,
        Pollution3 = 7,
        Counter = 8,
        Cable = 9, 
        RawVerticalAngle = 10,
        FilteredVerticalAngle = 11,
        RawHorizontalAngle = 12,
        FilteredHorizontalAngle = 13,
        Quality = 14,
        Point1Valid = 15,
        X1 = 16,
        Y1 = 17,
        Z1 = 18, 
        Point2Valid = 19,
        X2 = 20,
        Y2 = 21,
        Z2 = 22,
        Point3Valid = 23,
        X3 = 24,
        Y3 = 25,
        Z3 = 26,
        Temperature = 27, 
        Humidity = 28,
        WaterDetected = 29,
        /// <summary>
        /// This is the highest index read, which sets the 31-field minimum.
        /// </summary>
        WaterTankFull = 30,


    }
}
