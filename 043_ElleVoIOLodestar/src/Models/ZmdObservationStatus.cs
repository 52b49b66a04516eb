/*
 * Decodes a fixed 16-byte depth observation status record into a time tag, a rejection bitmap, a
 * Mahalanobis distance and a depth residual. All of these are set once in the constructor.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class ZmdObservationStatus : DataSentence
    {
        /// <summary>
        ///     Bit-encoded rejection flags
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None,

            QualNa = 1 << 4,
            QI = 1 << 5,
            [Description("Miscellaneous problem")] Miscellaneous = 1 << 12,
            [Description("Time tag issue")] TimeTagIssue = 1 << 13,
            [Description("Failed sigma test")] SigmaTest = 1 << 14,
            [Description("Aiding source disabled")] Disabled = 1 << 15
        }

        public ZmdObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag at 0, flags at 6, a float distance at 8 and a float depth
            // residual in metres at 12. This record has no validity time.
            if (count != 16)
            {
                throw new FormatException();
            }

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            // Bits without a named member are kept in the value as they are.
            RejectionStatus = (RejectionFlags) BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            ResidualDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + 12));
        }

        public TimeSpan SonSystemTime { get; private set; }
        public RejectionFlags RejectionStatus { get; private set; }
        public float MahalanobisDistance { get; private set; }
        public Length ResidualDepth { get; private set; }
    }
}
