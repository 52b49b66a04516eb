using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// DVL bottom-track input as the INS uses it: transverse, longitudinal and vertical speed in
    /// metres per second, heading misalignment in degrees and the validity time.
    /// </summary>
    public class IxSeaLogDataDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, TransverseVelocity, LongitudinalVelocity, VerticalVelocity, HeadingMisalignment, ValidityTime, MaxLength };

        public const string Header = "LOGIN_";

        /// <summary>
        /// Fewer than six fields throws; an empty field reads as invalid.
        /// </summary>
        public IxSeaLogDataDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.ValidityTime)
            {
                throw new ArgumentOutOfRangeException();
            }

            TransverseVelocity = ToSpeed(IxSeaFields.Double(split, (int)MessageFields.TransverseVelocity));
            LongitudinalVelocity = ToSpeed(IxSeaFields.Double(split, (int)MessageFields.LongitudinalVelocity));
            VerticalVelocity = ToSpeed(IxSeaFields.Double(split, (int)MessageFields.VerticalVelocity));
            var misalignment = IxSeaFields.Double(split, (int)MessageFields.HeadingMisalignment);
            HeadingMisalignment = misalignment.HasValue ? Angle.FromDegrees(misalignment.Value) : Angle.Invalid;
            ValidityTime = IxSeaFields.Time(split, (int)MessageFields.ValidityTime);
        }

        internal static Speed ToSpeed(double? value) => value.HasValue ? Speed.FromMetersPerSecond(value.Value) : Speed.Invalid;

        public Speed TransverseVelocity { get; protected set; }

        public Speed LongitudinalVelocity { get; protected set; }

        public Speed VerticalVelocity { get; protected set; }

        public Angle HeadingMisalignment { get; protected set; }

        public TimeSpan ValidityTime { get; protected set; }
    }
}
