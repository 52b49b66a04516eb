/*
 * Holds the latest attitude, heave and quality values that the PSXN decoders fill in. One instance
 * can be shared across message types, and each decoder overwrites only its own fields. Qualities
 * start as Normal and measurements as Invalid until a message sets them.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class PsxnData
    {
        public PsxnData()
        {
            PositionQuality = DataQuality.Normal;
            HeightQuality = DataQuality.Normal;
            HeadingQuality = DataQuality.Normal;
            RollPitchQuality = DataQuality.Normal;
            Roll = Angle.Invalid;
            Pitch = Angle.Invalid;
            Heading = Angle.Invalid;
            Heave = Length.Invalid;
        }

        public DataQuality PositionQuality { get; set; }

        public DataQuality HeightQuality { get; set; }

        public DataQuality HeadingQuality { get; set; }

        public DataQuality RollPitchQuality { get; set; }

        public Angle Heading { get; set; }

        public Angle Roll { get; set; }

        public Angle Pitch { get; set; }

        public Length Heave { get; set; }

        /// <summary>
        /// Declaration order fixes the integer codes 0 to 3 that the type "20" decoder casts from
        /// the message, so reordering these members changes decoding.
        /// </summary>
        public enum DataQuality
        {
            Normal,
            ReducedPerformance,
            InvalidData,
            Unknown
        }
    }
}
