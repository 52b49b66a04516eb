/*
 * Decodes a fixed 19-byte observation status record into a time tag, a rejection bitmap, a
 * Mahalanobis distance, a time of validity and an observation type. RejectionFlagsToString maps
 * the bitmap to display text. Unlike the other status records here, the validity time comes before
 * the type byte, which sits last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class SvsObservationStatus : DataSentence
    {
        public enum ObservationMessageType : byte
        {
            Valeport,
            PSONSS,
            Manual,
            Auto
        }
        /// <summary>
        /// Bit 6 is the only flag specific to this record; bits 12 to 15 carry the same names as in
        /// the other status records.
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None,
            Unreasonable = 64,
            Miscellaneous = 4096,
            TimeTagIssue = 8192,
            FailedSigmaTest = 16384,
            Disabled = 32768
        }

        /// <summary>
        /// Yields "None" for a zero bitmap, and otherwise one message for each recognised set bit,
        /// from bit 6 upward.
        /// </summary>
        public static IEnumerable<string> RejectionFlagsToString(RejectionFlags flags)
        {
            if (flags == RejectionFlags.None)
            {
                yield return "None";
            }

            if (flags.HasFlag(RejectionFlags.Unreasonable))
            {
                yield return "Measured sound speed unreasonable.)";
            }

            if (flags.HasFlag(RejectionFlags.Miscellaneous))
            {
                yield return "Miscellaneous problem.";
            }

            if (flags.HasFlag(RejectionFlags.TimeTagIssue))
            {
                yield return "Time tag issue.";
            }

            if (flags.HasFlag(RejectionFlags.FailedSigmaTest))
            {
                yield return "Failed sigma test.";
            }

            if (flags.HasFlag(RejectionFlags.Disabled))
            {
                yield return "Disabled: Aiding source is disabled for AINS use.";
            }
        }

        public SvsObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag, flags at 6, a float distance at 8, a 6-byte validity time
            // at 12 and a type byte at 18, ending at 19.
            if (count != 19)
            {
                throw new FormatException();
            }

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            RejectionStatus = (RejectionFlags) BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            // The type byte is cast without range checking, so values above 3 survive as unnamed
            // members.
            ObservationType = (ObservationMessageType) buffer[offset + 18];
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 12, count);
        }

        public TimeSpan SonSystemTime { get; private set; }
        public RejectionFlags RejectionStatus { get; private set; }
        public float MahalanobisDistance { get; private set; }
        public ObservationMessageType ObservationType { get; set; }
        public TimeSpan SonSystemTimeOfValidity { get; set; }
    }
}
