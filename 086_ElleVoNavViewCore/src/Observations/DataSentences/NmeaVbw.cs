namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;

    using ElleVo.Common.Units;

    /// <summary>
    /// Dual ground/water speed: $--VBW with the longitudinal (positive ahead) and transverse
    /// (positive to starboard) speeds through the water and over the ground in knots, each pair
    /// with a status (A valid, V invalid), then under NMEA 3 the stern transverse water and
    /// ground speeds, each with its own status. A speed whose pair is flagged invalid, or whose
    /// field is empty or bad, is Invalid.
    /// </summary>
    public class NmeaVbw : NmeaSentence
    {
        public NmeaVbw(TimeSpan systemTime)
            : base(systemTime)
        {
            LongitudinalWaterSpeed = Speed.Invalid;
            TransverseWaterSpeed = Speed.Invalid;
            LongitudinalGroundSpeed = Speed.Invalid;
            TransverseGroundSpeed = Speed.Invalid;
            SternTransverseWaterSpeed = Speed.Invalid;
            SternTransverseGroundSpeed = Speed.Invalid;
        }

        public NmeaVbw(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split == null || split.Length <= (int)VbwFields.GroundSpeedValidity)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[(int)VbwFields.Header].EndsWith("VBW"))
            {
                throw new ArgumentException("Invalid header");
            }

            WaterSpeedValidity = IsValidStatus(split[(int)VbwFields.WaterSpeedValidity]);
            if (WaterSpeedValidity)
            {
                LongitudinalWaterSpeed = ParseKnots(split[(int)VbwFields.LongitudinalWaterSpeedKnots]);
                TransverseWaterSpeed = ParseKnots(split[(int)VbwFields.TransverseWaterSpeedKnots]);
            }

            GroundSpeedValidity = IsValidStatus(split[(int)VbwFields.GroundSpeedValidity]);
            if (GroundSpeedValidity)
            {
                LongitudinalGroundSpeed = ParseKnots(split[(int)VbwFields.LongitudinalGroundSpeedKnots]);
                TransverseGroundSpeed = ParseKnots(split[(int)VbwFields.TransverseGroundSpeedKnots]);
            }

            // The stern fields came with NMEA 3; older talkers end the sentence before them.
            if (split.Length > (int)VbwFields.SternTraverseGroundSpeedValidity)
            {
                SternTransverseWaterSpeed = ParseKnots(split[(int)VbwFields.SternTraverseWaterSpeed]);
                SternTransverseWaterSpeedValidity = IsValidStatus(split[(int)VbwFields.SternTraverseWaterSpeedValidity]);
                SternTransverseGroundSpeed = ParseKnots(split[(int)VbwFields.SternTraverseGroundSpeed]);
                SternTransverseGroundSpeedValidity = IsValidStatus(split[(int)VbwFields.SternTraverseGroundSpeedValidity]);
            }
        }

        public Speed LongitudinalWaterSpeed { get; set; }

        public Speed TransverseWaterSpeed { get; set; }

        public bool WaterSpeedValidity { get; private set; }

        public Speed LongitudinalGroundSpeed { get; set; }

        public Speed TransverseGroundSpeed { get; set; }

        public bool GroundSpeedValidity { get; private set; }

        public Speed SternTransverseWaterSpeed { get; private set; }

        public bool SternTransverseWaterSpeedValidity { get; private set; }

        public Speed SternTransverseGroundSpeed { get; private set; }

        public bool SternTransverseGroundSpeedValidity { get; private set; }

        /// <summary>
        /// Writes $--VBW with the water and ground pairs in knots; a pair with an Invalid speed
        /// is written empty with status V.
        /// </summary>
        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "GP";

            var body = $"${TalkerId}VBW,"
                       + CodePair(LongitudinalWaterSpeed, TransverseWaterSpeed) + ","
                       + CodePair(LongitudinalGroundSpeed, TransverseGroundSpeed) + "*";
            return body + GetChecksum(body) + "\r\n";
        }

        private static string CodePair(Speed longitudinal, Speed transverse)
        {
            return longitudinal.IsValid && transverse.IsValid
                ? string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00},A", longitudinal.ToKnots().Value, transverse.ToKnots().Value)
                : ",,V";
        }

        private static string StripChecksum(string text)
        {
            var star = text.IndexOf('*');
            return star >= 0 ? text.Substring(0, star) : text;
        }

        private static bool IsValidStatus(string text)
        {
            return StripChecksum(text).Trim() == "A";
        }

        private static Speed ParseKnots(string text)
        {
            return double.TryParse(StripChecksum(text), NumberStyles.Float, CultureInfo.InvariantCulture, out var knots)
                ? Speed.FromKnots(knots)
                : Speed.Invalid;
        }
    }
}
