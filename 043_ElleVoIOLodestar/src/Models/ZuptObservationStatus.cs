/*
 * Parses a 24-byte binary ZUPT observation status record into read-only properties: a 6-byte time,
 * a 16-bit rejection mask at offset 6, a float Mahalanobis distance at 8 and three float velocity
 * residuals in metres per second at 12, 16 and 20. Any other count throws FormatException before a
 * byte is read. RejectionFlagsToString lists the set reasons as text.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    class ZuptObservationStatus : DataSentence
    {
        /// <summary>
        /// Instantiate an object from raw message
        /// </summary>
        /// <param name="systemTime">System Time of message</param>
        /// <param name="buffer">Message buffer</param>
        /// <param name="offset">Offset of message data in buffer</param>
        public ZuptObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count) 
        {
            //0008 TYPE ZUPT Observation Status
            //0000  10 00   8208 43 0B 04 00 00 00
            //0010  10 00 00 00 CD E6 BF 00 00 00 00 00 E0 3C 4E F0 E1 3C 58 6E E5 3C 00 00 00 00


            if (count != sizeof(int) * 6)
                throw new FormatException();

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);

            RejectionStatus = (RejectionFlags)BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);

            ResidualVx = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 12));
            ResidualVy = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 16));
            // The last residual occupies bytes 20–23, the end of the 24-byte record.
            ResidualVz = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 20));
        }

        /// <summary>
        /// These properties are get-only, so they can be assigned only in the constructor.
        /// </summary>
        public TimeSpan SonSystemTime { get; }

        public RejectionFlags RejectionStatus { get; }
        public float MahalanobisDistance { get; }
        public Speed ResidualVx { get; }
        public Speed ResidualVy { get; }
        public Speed ResidualVz { get; }

        /// <summary>
        /// Only bits 12–15 are named; any lower bit yields no text.
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0x0000,
            Miscellaneous = 1 << 12,
            TimeTagIssue = 1 << 13,
            FailedSigmaTest = 1 << 14,
            Disabled = 1 << 15
        }

        /// <summary>
        /// A zero mask yields just "None"; otherwise one line per named bit set, from bit 12
        /// upward, so 0x6000 gives "Time tag issue." and "Failed sigma test.".
        /// </summary>
        public static IEnumerable<string> RejectionFlagsToString(RejectionFlags flags)
        {
            if (flags == 0)
                yield return "None";
            if (flags.HasFlag(RejectionFlags.Miscellaneous))
                yield return "Miscellaneous problem.";
            if (flags.HasFlag(RejectionFlags.TimeTagIssue))
                yield return "Time tag issue.";
            if (flags.HasFlag(RejectionFlags.FailedSigmaTest))
                yield return "Failed sigma test.";
            if (flags.HasFlag(RejectionFlags.Disabled))
                yield return "Disabled: Aiding source is disabled for AINS use.";

            yield break;
        }
    }
}
