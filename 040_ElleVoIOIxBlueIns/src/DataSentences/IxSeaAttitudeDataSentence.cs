/*
 * Turns an already split line into roll and pitch angles: the field count is checked first, then
 * each value is read at its MessageFields position.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Attitude: roll and pitch in degrees.
    /// </summary>
    public class IxSeaAttitudeDataSentence : NmeaSentence
    {
        /// <summary>
        /// MaxLength is no field; its value 4, the count of fields before it, is the minimum split
        /// length.
        /// </summary>
        public enum MessageFields { Header, SubType, Roll, Pitch, MaxLength };

        public const string Header = "ATITUD";

        /// <summary>
        /// Fewer than four fields throws; an empty field reads as Angle.Invalid.
        /// </summary>
        public IxSeaAttitudeDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            Roll = ToAngle(IxSeaFields.Double(split, (int)MessageFields.Roll));
            Pitch = ToAngle(IxSeaFields.Double(split, (int)MessageFields.Pitch));
        }

        /// <summary>
        /// Null from IxSeaFields.Double, which unparsable text also gives, becomes Angle.Invalid.
        /// </summary>
        private static Angle ToAngle(double? degrees) => degrees.HasValue ? Angle.FromDegrees(degrees.Value) : Angle.Invalid;

        public Angle Roll { get; protected set; }

        public Angle Pitch { get; protected set; }
    }
}
