/*
 * Parses a binary LBL observation status record, accepting only a 56-byte count. Fields sit at
 * fixed offsets: a 6-byte time at 0, a 16-bit rejection mask at 6, a float Mahalanobis distance at
 * 8, a 16-bit beacon id at 12, a float sound velocity at 14, a float residual in seconds at 18 and
 * a 6-byte validity time at 22.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class LblObservationStatus : DataSentence
    {
        /// <summary>
        /// Instantiate an object from raw message
        /// </summary>
        /// <param name="systemTime">System Time of message</param>
        /// <param name="buffer">Message buffer</param>
        /// <param name="offset">Offset of message data in buffer</param>
        public LblObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count) 
        {
            //0008 TYPE LBL Observation Status
            //0000  10 00   8208 43 0B 04 00 00 00
            //0010  96 00 00 00 B1 E6 BF 00 00 02 00 48 17 19 00 9A 99   .............H......
            //0020  19 3F E7 C7 45 00 9A 4A B1 E6 BF 00 00 FE FF

            if (count != sizeof(int) * 14)
                throw new FormatException();

            SystemTime = systemTime;
            
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);

            RejectionStatus = (RejectionFlags)BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);

            // BitConverter reads this and the following values in the platform's byte order.
            BeaconId = BitConverter.ToUInt16(buffer, offset + 12);
            SoundVelocity = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 14));

            // TimeSpan.FromSeconds throws ArgumentException for NaN and OverflowException for
            // values beyond the TimeSpan range.
            ResidualRange = TimeSpan.FromSeconds(BitConverter.ToSingle(buffer, offset + 18));
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 22, count);
        }

        public TimeSpan SonSystemTime { get; private set; }
        public RejectionFlags RejectionStatus { get; private set; }
        public float MahalanobisDistance { get; private set; }
        public ushort BeaconId { get; set; }
        public Speed SoundVelocity { get; set; }
        public TimeSpan ResidualRange { get; set; }
        public TimeSpan SonSystemTimeOfValidity { get; set; }

        /// <summary>
        /// Bits 12–15 carry the same reasons as the DVL mask; bits 2–10 carry LBL-specific reasons
        /// and bits 0, 1 and 11 are unnamed.
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0x0000,
            MaxPred = 1 << 2,
            RangeRate = 1 << 3,
            Range = 1 << 4,
            MinimumPreviousObservations = 1 << 5,
            ReducedSignalLevel = 1 << 6,
            ReducedSnr = 1 << 7,
            SignalLevel = 1 << 8,
            Snr = 1 << 9,
            Lbi = 1 << 10,
            Miscellaneous = 1 << 12,
            TimeTagIssue = 1 << 13,
            FailedSigmaTest = 1 << 14,
            Disabled = 1 << 15
        }
    }
}
