/*
 * Represents a lever-arm record made of three offsets in metres and three optional standard
 * deviations. An instance is either built from values directly or filled by Decode from a
 * comma-split "$P4DLA" record. FormatString writes the same nine-field layout back out. The
 * offsets can be handed on unchanged as a LeverArmObservation, or converted from X, Y, Z into
 * slope distance, zenith angle and bearing as a TotalStationObservation.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;
    using ElleVo.Common.Time;
    using ElleVo.Common.Units;

    public class LeverArmDataSentence : DataSentence
    {
        public LeverArmDataSentence(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public LeverArmDataSentence(
            TimeSpan systemTime,
            string code,
            Length x,
            Length y,
            Length z,
            Length? sigmaX,
            Length? sigmaY,
            Length? sigmaZ) : base(systemTime)
        {
            this.Code = code;
            this.MessageTimeUtc = TimeController.UtcFromSystem(systemTime);
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.SigmaX = sigmaX;
            this.SigmaY = sigmaY;
            this.SigmaZ = sigmaZ;
        }

        /// <summary>
        /// Returns false instead of throwing when the prefix is wrong, the field count is wrong or
        /// a number fails to parse. Properties parsed before a failure keep their new values. The
        /// prefix is read before the length is checked, so input must hold at least one element.
        /// </summary>
        public bool Decode(string[] input)
        {
            if (!ThisIsMe(input[0]))
            {
                return false;
            }

            if (input.Length != 9)
            {
                return false;
            }

            try
            {
                // Field 1 is seconds since the Unix epoch and may be fractional, so it is parsed
                // as a double before conversion.
                this.MessageTimeUtc = double.Parse(input[1], CultureInfo.InvariantCulture).UnixTimestampToDateTime();
                this.Code = input[2];
                this.X = Length.FromMetres(double.Parse(input[3], CultureInfo.InvariantCulture));
                this.Y = Length.FromMetres(double.Parse(input[4], CultureInfo.InvariantCulture));
                this.Z = Length.FromMetres(double.Parse(input[5], CultureInfo.InvariantCulture));
                // An empty or whitespace sigma field gives null, so a record without uncertainties
                // still decodes. A non-empty field that fails to parse fails the whole decode.
                this.SigmaX = string.IsNullOrWhiteSpace(input[6]) ? null : Length.FromMetres(double.Parse(input[6], CultureInfo.InvariantCulture));
                this.SigmaY = string.IsNullOrWhiteSpace(input[7]) ? null : Length.FromMetres(double.Parse(input[7], CultureInfo.InvariantCulture));
                this.SigmaZ = string.IsNullOrWhiteSpace(input[8]) ? null : Length.FromMetres(double.Parse(input[8], CultureInfo.InvariantCulture));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Derived from the receipt system time, not from MessageTimeUtc. FormatString writes
        /// PosixTime, so a re-encoded record carries the receipt time rather than the decoded
        /// message time.
        /// </summary>
        public DateTime TimeStampUtc => TimeController.UtcFromSystem(this.ActualSystemTime);
        public double PosixTime => TimeStampUtc.ToUnixTime().TotalSeconds;

        public DateTime MessageTimeUtc { get; set; }

        public string Code { get; private set; }

        public Length X { get; private set; }

        public Length Y { get; private set; }

        public Length Z { get; private set; }

        public Length? SigmaX { get; private set; }

        public Length? SigmaY { get; private set; }

        public Length? SigmaZ { get; private set; }

        public static string Prefix => "$P4DLA";

        public static bool ThisIsMe(string input) => input.StartsWith(Prefix);

        public string FormatString()
        {
            // A null sigma becomes an empty field, so the output keeps nine fields and Decode
            // reads that field back as null.
            var sx = this.SigmaX.HasValue ? this.SigmaX.Value.Metres.ToString("F5") : string.Empty;
            var sy = this.SigmaY.HasValue ? this.SigmaY.Value.Metres.ToString("F5") : string.Empty;
            var sz = this.SigmaZ.HasValue ? this.SigmaZ.Value.Metres.ToString("F5") : string.Empty;
            var format = "{0},{1},{2},{3:F5},{4:F5},{5:F5},{6},{7},{8}";
            return string.Format(format, Prefix, this.PosixTime, this.Code, this.X.Metres, this.Y.Metres, this.Z.Metres, sx, sy, sz);
        }

        public TotalStationObservation GetTotalStationObservation()
        {
            // Example: X=3, Y=4, Z=12 gives a horizontal distance of 5, a total of 13 and a zenith
            // of atan2(5, 12), about 22.6 degrees, measured from the +Z axis.
            var horizontalDistance = (this.X.Squared() + this.Y.Squared()).SquareRoot();
            var totalDistance = (horizontalDistance.Squared() + this.Z.Squared()).SquareRoot();
            var story = Angle.Bearing(this.X, this.Y);
            var zenith = Angle.FromRadians(Math.Atan2(horizontalDistance.Metres, this.Z.Metres));
            // The lever-arm sigmas are not carried into this observation.
            return new TotalStationObservation(this.ActualSystemTime, this.Code, totalDistance, Length.Empty, zenith, Angle.Empty, story, Angle.Empty);
        }

        public LeverArmObservation GetLeverArmObservation()
        {
            return new LeverArmObservation(this.ActualSystemTime, this.X, this.Y, this.Z, this.SigmaX, this.SigmaY, this.SigmaZ);
        }
    }
}
