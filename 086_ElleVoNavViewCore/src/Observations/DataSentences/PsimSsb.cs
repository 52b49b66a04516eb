/*
 * Decodes a positioning sentence whose header ends in SSB, given raw bytes or pre-split fields.
 * The result holds time of day, transponder code, status, coordinate-frame letters, X and Y,
 * optional depth and accuracy, and up to two additional values. Letter codes are mapped through
 * switch statements that throw on anything unknown. FormatRadiansMessage builds the outgoing form
 * of the same sentence, with latitude and longitude in radians.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PsimSsb : DataSentence
    {
        /// <summary>
        /// Splitting on both ',' and '*' puts the checksum that follows '*' into a field of its own
        /// at the end.
        /// </summary>
        public PsimSsb(TimeSpan sysTime, byte[] buffer, int offset, int count)
            : this(sysTime, System.Text.Encoding.UTF8.GetString(buffer, offset, count).Split(',', '*'))
        {
        }

        public PsimSsb(TimeSpan sysTime, string[] fields)
            : base(sysTime)
        {
            Decode(fields);
        }

        private void Decode(string[] fields)
        {
            // The first check needs fields up to ErrorCode (index 4); the later check raises that
            // to MaxLength, 15, so fields up to index 14 exist.
            if (fields.Length < (int)SsbField.ErrorCode + 1)
                throw new ArgumentOutOfRangeException();

            if (!fields[0].EndsWith("SSB"))
                throw new ArgumentException();

            if (fields.Length < (int)SsbField.MaxLength)
                throw new ArgumentOutOfRangeException();

            if (!fields[0].EndsWith("SSB"))
                throw new ArgumentException();

            // Time is hhmmss with an optional fraction, so "123456.5" gives 12 h 34 min 56 s 500
            // ms. A field of five characters or fewer leaves UtcTimeOfDay at zero.
            if (fields[(int)SsbField.Time].Length > 5)
            {
                var hours = int.Parse(fields[(int)SsbField.Time].Substring(0, 2));
                var mins = int.Parse(fields[(int)SsbField.Time].Substring(2, 2));
                var secs = double.Parse(fields[(int)SsbField.Time].Substring(4), CultureInfo.InvariantCulture);
                var seconds = (int)secs;
                // Fractional seconds are truncated to whole milliseconds, not rounded.
                var milliseconds = (int)((secs - seconds) * 1000);
                UtcTimeOfDay = new TimeSpan(0, hours, mins, seconds, milliseconds);
            }

            Id = fields[(int)SsbField.TpCode];
            // Only the exact letter "A" counts as Ok; any other text, including an empty field,
            // gives NotOk.
            SsbStatus = fields[(int)SsbField.Status] == "A" ? SsbStatus.Ok : SsbStatus.NotOk;
            ErrorCode = fields[(int)SsbField.ErrorCode];

            // Each letter switch throws ArgumentOutOfRangeException naming the field, so an empty
            // or unknown code rejects the whole sentence.
            switch (fields[(int)SsbField.CoordSystem])
            {
                case "C":
                    CoordinateSystem = SsbCoordinateSystem.Cartesian;
                    break;
                case "P":
                    CoordinateSystem = SsbCoordinateSystem.Polar;
                    break;
                case "U":
                    CoordinateSystem = SsbCoordinateSystem.Utm;
                    break;
                case "R":
                    CoordinateSystem = SsbCoordinateSystem.Radians;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Coordinate System");
            }

            switch (fields[(int)SsbField.Orientation])
            {
                case "H":
                    Orientation = SsbOrientation.VesselHeading;
                    break;
                case "N":
                    Orientation = SsbOrientation.North;
                    break;
                case "E":
                    Orientation = SsbOrientation.East;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Orientation");
            }

            switch (fields[(int)SsbField.SWFilter])
            {
                case "M":
                    SwFilter = SsbSwFilter.Measured;
                    break;
                case "F":
                    SwFilter = SsbSwFilter.Filtered;
                    break;
                case "P":
                    SwFilter = SsbSwFilter.Predicted;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("SW Filter");
            }

            // X and Y are required and throw on empty text. Depth and accuracy below are optional
            // and keep their default when they do not parse.
            X = double.Parse(fields[(int)SsbField.XCoord], CultureInfo.InvariantCulture);
            Y = double.Parse(fields[(int)SsbField.YCoord], CultureInfo.InvariantCulture);
            double depth;
            if (double.TryParse(fields[(int)SsbField.Depth], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out depth))
                Depth = Length.FromMetres(depth);

            double expAccuracy;
            if (double.TryParse(fields[(int)SsbField.ExpectedAccuracy], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out expAccuracy))
                ExpectedAccuracy = Length.FromMetres(expAccuracy);

            switch (fields[(int)SsbField.AddInfo])
            {
                case "N":
                    AdditionalInfo = SsbAdditionalInfo.None;
                    break;
                case "C":
                    AdditionalInfo = SsbAdditionalInfo.Compass;
                    break;
                case "I":
                    AdditionalInfo = SsbAdditionalInfo.Inclinometer;
                    break;
                case "D":
                    AdditionalInfo = SsbAdditionalInfo.Depth;
                    break;
                case "T":
                    AdditionalInfo = SsbAdditionalInfo.Time;
                    break;
                case "V":
                    AdditionalInfo = SsbAdditionalInfo.Velocity;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Additional Info");
            }

            // With "N", no additional values are read, so both nullable values stay null.
            if (AdditionalInfo != SsbAdditionalInfo.None)
            {
                double firstValue;
                if (double.TryParse(fields[(int)SsbField.FirstAddInfo], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out firstValue))
                    FirstAdditionalValue = firstValue;

                double secondValue;
                // The second value is read only for inclinometer data; for any other kind it stays
                // null even if the field holds a number.
                if (AdditionalInfo == SsbAdditionalInfo.Inclinometer &&
                    double.TryParse(fields[(int)SsbField.SecondAddInfo], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out secondValue))
                    SecondAdditionalValue = secondValue;
            }
        }

        public DateTime MessageUtc
        {
            // The sentence carries only a time of day, and TimeController turns that into a full
            // UTC DateTime.
            get { return TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay); }
        }

        public TimeSpan UtcTimeOfDay { get; private set; }

        public string Id { get; private set; }

        public SsbStatus SsbStatus { get; private set; }

        public string ErrorCode { get; private set; }

        public SsbCoordinateSystem CoordinateSystem { get; private set; }

        public SsbOrientation Orientation { get; private set; }

        public SsbSwFilter SwFilter { get; private set; }

        public double X { get; private set; }

        public double Y { get; private set; }

        public Length Depth { get; private set; }

        public Length ExpectedAccuracy { get; private set; }

        public SsbAdditionalInfo AdditionalInfo { get; private set; }

        public double? FirstAdditionalValue { get; private set; }

        public double? SecondAdditionalValue { get; private set; }

        public static string FormatRadiansMessage(DateTime utcTime, string beaconCode, Geographic2D geographic2DWgs84,
            Length depth, Length expectedAccuracy)
        {
            // Fixed codes are written: status A, an empty error code, coordinate system R,
            // orientation N, filter M and additional info N. Latitude and longitude in radians, to
            // eight decimals, fill the X and Y slots; depth and accuracy go in metres to three
            // decimals.
            var msg =
                new System.Text.StringBuilder(string.Format(
                    "$PSIMSSB,{0:HHmmss.fff},{1},A,,R,N,M,{2:F8},{3:F8},{4:F3},{5:F3},N,,*",
                    utcTime,
                    beaconCode,
                    geographic2DWgs84.Lat.Radians,
                    geographic2DWgs84.Lon.Radians,
                    depth.Metres,
                    expectedAccuracy.Metres));
            // The checksum of the text up to '*' is appended, followed by a line terminator from
            // AppendLine. Split again, the result has the 15 fields that Decode requires.
            msg.AppendLine(NmeaSentence.GetChecksum(msg.ToString()));
            return msg.ToString();
        }

        /// <summary>
        /// Values are field indexes, with the header at 0 (named Id here); MaxLength is the minimum
        /// field count.
        /// </summary>
        private enum SsbField
        {
            Id = 0,
            Time = 1,
            TpCode = 2,
            Status = 3,
            ErrorCode = 4,
            CoordSystem = 5,
            Orientation = 6,
            SWFilter = 7,
            XCoord = 8,
            YCoord = 9,
            Depth = 10,
            ExpectedAccuracy = 11,
            AddInfo = 12,
            FirstAddInfo = 13,
            SecondAddInfo = 14,
            MaxLength = 15
        }
    }
}
