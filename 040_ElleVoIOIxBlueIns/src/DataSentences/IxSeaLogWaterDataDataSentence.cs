/*
 * Turns one water-track sentence, already split into fields, into typed values. The constructor
 * does all the work: each speed field goes through Read, which reuses the bottom-track sentence's
 * conversion, and the validity time goes through IxSeaFields.Time.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// DVL water-track input: transverse, longitudinal and vertical speed, the east and north
    /// current with their standard deviations (all in metres per second) and the validity time.
    /// </summary>
    public class IxSeaLogWaterDataDataSentence : NmeaSentence
    {
        /// <summary>
        /// Each member's value is that field's index in split. Header is 0 and ValidityTime is 9,
        /// so MaxLength is 10, the full field count.
        /// </summary>
        public enum MessageFields { Header, SubType, TransverseVelocity, LongitudinalVelocity, VerticalVelocity, EastCurrentSpeed, NorthCurrentSpeed, SigmaEastCurrentSpeed, SigmaNorthCurrentSpeed, ValidityTime, MaxLength };

        public const string Header = "LOGWAT";

        /// <summary>
        /// Fewer than five fields throws; an empty or missing field reads as invalid.
        /// </summary>
        public IxSeaLogWaterDataDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // The bound is EastCurrentSpeed, which is 5. A five-field split (indices 0 to 4)
            // passes, and the current, sigma and time fields at indices 5 to 9 then lie past its
            // end.
            if (split.Length < (int)MessageFields.EastCurrentSpeed)
            {
                throw new ArgumentOutOfRangeException();
            }

            TransverseVelocity = Read(split, MessageFields.TransverseVelocity);
            LongitudinalVelocity = Read(split, MessageFields.LongitudinalVelocity);
            VerticalVelocity = Read(split, MessageFields.VerticalVelocity);
            EastCurrentSpeed = Read(split, MessageFields.EastCurrentSpeed);
            NorthCurrentSpeed = Read(split, MessageFields.NorthCurrentSpeed);
            SigmaEastCurrentSpeed = Read(split, MessageFields.SigmaEastCurrentSpeed);
            SigmaNorthCurrentSpeed = Read(split, MessageFields.SigmaNorthCurrentSpeed);
            ValidityTime = IxSeaFields.Time(split, (int)MessageFields.ValidityTime);
        }

        /// <summary>
        /// IxSeaFields.Double gives a nullable value. ToSpeed turns null into Speed.Invalid and
        /// anything else into metres per second, the same conversion the bottom-track sentence
        /// uses.
        /// </summary>
        private static Speed Read(string[] split, MessageFields field) => IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)field));

        public Speed TransverseVelocity { get; protected set; }

        public Speed LongitudinalVelocity { get; protected set; }

        public Speed VerticalVelocity { get; protected set; }

        public Speed EastCurrentSpeed { get; protected set; }

        public Speed NorthCurrentSpeed { get; protected set; }

        public Speed SigmaEastCurrentSpeed { get; protected set; }

        public Speed SigmaNorthCurrentSpeed { get; protected set; }

        public TimeSpan ValidityTime { get; protected set; }
    }
}
