/*
 * Turns configured field definitions into parsers for text import. FieldDefFactory maps each
 * FieldType to a FieldDef subclass. Each FieldDef turns one text token into a typed value through
 * ParseField and carries a Tag by which the importer looks the value up. The static helpers parse
 * doubles and integers leniently: when a direct parse fails, they retry on digits pulled out of
 * the surrounding text.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.DitGo.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

#nullable  enable

namespace ElleVo.ConnectionService.DitGo.ViewModels.Converters
{
    public static class FieldDefFactory
    {
        /// <summary>
        /// Select is lazy, so definitions are created only when the result is enumerated, and
        /// created again on each enumeration.
        /// </summary>
        public static IEnumerable<FieldDef> CreatedDefinitions(IEnumerable<FieldDefinition> fieldDefinitions) => fieldDefinitions.Select(CreatedDefinition);

        public static FieldDef CreatedDefinition(FieldDefinition value)
        {
            switch (value.FieldType)
            {
                // Height and SeaHeight produce the same kind of field, built from the definition's
                // unit name and name.
                case FieldType.Height:
                    return LengthField.Create(value.UnitName, value.Name);
                case FieldType.SeaHeight:
                    return LengthField.Create(value.UnitName, value.Name);
                case FieldType.TrueAngle:
                    return AngleField.Create(value.UnitName, value.Name);
                // For text fields the definition's Name becomes the Tag, which the importer uses
                // as the lookup key.
                case FieldType.Text:
                    return StringField.Create(value.Name);
                // Enum values named in no case throw ArgumentOutOfRangeException, while the types
                // listed below return null instead of a parser.
                default:
                    throw new ArgumentOutOfRangeException();
                case FieldType.CartesianX:
                case FieldType.CartesianY:
                case FieldType.Unknown:
                case FieldType.PosLatitude:
                case FieldType.AngleAzimuth:
                case FieldType.AngleGisement:
                case FieldType.PosLongitude:
                case FieldType.PosLatLong:
                case FieldType.DateTime:
                case FieldType.DateTimeMS:
                case FieldType.Date:
                case FieldType.Sensor:
                case FieldType.Amperage:
                case FieldType.VoltageABChannel:
                case FieldType.VoltageBCChannel:
                case FieldType.VoltageCAChannel:
                case FieldType.Delay:
                case FieldType.Depth:
                case FieldType.Binary:
                case FieldType.Distance:
                case FieldType.Byte:
                case FieldType.Number:
                case FieldType.Power:
                case FieldType.Gnss:
                case FieldType.Rotation:
                case FieldType.RelativePath:
                case FieldType.ActualPath:
                case FieldType.SignalQuality:
                case FieldType.SatellitesCount:
                case FieldType.PositionAge:
                case FieldType.PnCode:
                case FieldType.AttitudeRoll:
                case FieldType.AttitudePitch:
                case FieldType.AttitudeAzimith:
                case FieldType.Yaw:
                case FieldType.VoltageIn:
                case FieldType.Voltage:
                case FieldType.VesselPitch:
                case FieldType.VesselRoll:
                case FieldType.RelativeHeading:
                case FieldType.Speed:
                case FieldType.Time:
                case FieldType.GPSTime:
                    return null!;
            }
        }
    }

    public abstract class FieldDef
    {
        #region Public Methods

        public abstract object ParseField(string fieldValue, CultureInfo cultureInfo);

        public static string GetNumbers(string input, CultureInfo cultureInfo)
        {
            // Any culture whose decimal separator is not exactly a point is treated as using a
            // comma.
            var isDecimalPoint = cultureInfo.NumberFormat.NumberDecimalSeparator.Equals(".");

            // The pattern needs digits on both sides of the separator, with an optional exponent,
            // so whole numbers never match here and go to the character filter below.
            var regExp = isDecimalPoint
                ? new Regex(@"[-\+]?\d+\.\d+(?:[Ee]-?\+?\d+)?")
                : new Regex(@"[-\+]?\d+\,\d+(?:[Ee]-?\+?\d+)?");

            // Example with a point culture: "depth 12.5m" matches "12.5".
            var match = regExp.Match(input.ToLower());

            if (match.Success)
            {
                return match.Value;
            }

            // The fallback keeps only digits, minus signs and the culture's separator character;
            // for example, "12 m" becomes "12".
            return new string(input.Where(c =>
                   char.IsDigit(c)
                   || c == '-'
                   || (isDecimalPoint
                       && c == '.')
                   || (!isDecimalPoint
                       && c == ',')).ToArray());
        }

        public static double? ParseDouble(string input, CultureInfo cultureInfo)
        {
            try
            {
                // The full input is tried first, so that thousands separators and exponents in the
                // given culture are honoured.
                if (double.TryParse(input,
                    NumberStyles.AllowLeadingWhite
                    | NumberStyles.AllowTrailingWhite
                    | NumberStyles.AllowLeadingSign
                    | NumberStyles.AllowDecimalPoint
                    | NumberStyles.AllowThousands
                    | NumberStyles.AllowExponent,
                    cultureInfo,
                    out var d))
                {
                    return d;
                }

                // A null input fails the first TryParse and then throws inside GetNumbers, and the
                // catch turns that into a null result.
                var num = GetNumbers(input, cultureInfo);

                if (double.TryParse(num,
                    NumberStyles.AllowLeadingWhite
                    | NumberStyles.AllowTrailingWhite
                    | NumberStyles.AllowLeadingSign
                    | NumberStyles.AllowDecimalPoint
                    | NumberStyles.AllowThousands
                    | NumberStyles.AllowExponent,
                    cultureInfo,
                    out d))
                {
                    return d;
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        public static int? ParseInteger(string input, CultureInfo cultureInfo)
        {
            try
            {
                // Without decimal or exponent styles, "12.5" fails here and its extracted "12.5"
                // fails again, so the result is null. By contrast, "12 m" fails here but parses as
                // 12 from the extracted digits.
                if (int.TryParse(input,
                    NumberStyles.AllowLeadingWhite
                    | NumberStyles.AllowTrailingWhite
                    | NumberStyles.AllowLeadingSign
                    | NumberStyles.AllowThousands,
                    cultureInfo,
                    out var d))
                {
                    return d;
                }

                var num = GetNumbers(input, cultureInfo);

                if (int.TryParse(num,
                    NumberStyles.AllowLeadingWhite
                    | NumberStyles.AllowTrailingWhite
                    | NumberStyles.AllowLeadingSign
                    | NumberStyles.AllowThousands,
                    cultureInfo,
                    out d))
                {
                    return d;
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        #endregion // public methods

        #region Public Properties

        /// <summary>
        /// The key under which the importer stores this field's parsed value; it defaults to empty
        /// text.
        /// </summary>
        public string Tag { get; set; } = string.Empty;

        #endregion // public properties
    }

    public abstract class UnitFieldDef : FieldDef
    {
        public Unit Unit { get; set; }

        public double Offset { get; set; } = 0.0;

        public double ScaleFactor { get; set; } = 1.0;
    }

    public class FieldDef<T> : FieldDef
    {
        #region Protected Fields

        /// <summary>
        /// Subclasses must assign this in their constructor, because ParseField calls it directly
        /// with no null check.
        /// </summary>
        protected Func<string, CultureInfo, T> Factory;

        #endregion // protected fields

        #region Public Properties

        /// <summary>
        /// The value a subclass's factory returns for blank input; StringField sets it to empty
        /// text.
        /// </summary>
        public T DefaultReturn { get; set; }

        #endregion // public properties

        #region Public Methods

        /// <summary>
        /// The typed result is returned as object, so value types are boxed.
        /// </summary>
        public override object ParseField(string fieldValue, CultureInfo cultureInfo) => Factory(fieldValue, cultureInfo);

        #endregion // public methods
    }

    public class StringField : FieldDef<string>
    {
        #region Public Method

        public static StringField Create(string tag) => new() { Tag = tag };

        #endregion // public method

        #region Public Constructors

        public StringField()
        {
            DefaultReturn = string.Empty;
            // The lambda reads DefaultReturn at call time, so changing DefaultReturn later changes
            // what blank input returns. Non-blank input is returned unchanged, without trimming.
            Factory = (input, _) => string.IsNullOrWhiteSpace(input) ? DefaultReturn : input;
        }

        #endregion // public constructors
    }
}
