/*
 * Decodes and re-encodes a fixed 23-byte pressure depth observation status record, and renders its
 * enums as display text. The constructor reads the fields at fixed offsets, and FormatMessage
 * writes the same fields back in the same order and widths. ObservationTypeToString and
 * RejectionFlagsToString are static helpers that turn the decoded type byte and rejection bitmap
 * into labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class PressureDepthObservationStatus : DataSentence
    {
        /// <summary>
        /// Stored as a single byte at offset 12; the members take the values 0 to 9 in declaration
        /// order.
        /// </summary>
        public enum ObservationMessageType : byte
        {
            Keller,
            PSONDEP,
            DigiQuartz_M,
            DigiQuartz_PSI,
            DigiQuartz_KPA,
            NmeaDPT,
            PRDDIGIQO,
            Evnevio,
            ValeportSVX2_DBAR,
            XDEPTH
        }

        /// <summary>
        ///     Bit-encoded rejection flags
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0,

            DevInv = 1 << 5,

            QI = 1 << 5,
            Miscellaneous = 1 << 12,
            TimeTagIssue = 1 << 13,
            SigmaTest = 1 << 14,

            Disabled = 1 << 15
        }

        public PressureDepthObservationStatus()
        {
        }

        public PressureDepthObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag at 0, flags at 6, a float distance at 8, a type byte at
            // 12, a float depth residual at 13 and a 6-byte validity time at 17, ending at byte
            // 23.
            if (count != 23)
            {
                throw new FormatException();
            }

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            RejectionStatus = (RejectionFlags) BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            // The byte is cast without range checking, so a value above 9 is kept as is and later
            // makes ObservationTypeToString throw.
            ObservationType = (ObservationMessageType) buffer[offset + 12];
            ResidualDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + 13));
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 17, count);
        }

        public TimeSpan SonSystemTime { get; set; }
        public RejectionFlags RejectionStatus { get; set; }
        public float MahalanobisDistance { get; set; }
        public ObservationMessageType ObservationType { get; set; }
        public Length ResidualDepth { get; set; }
        public TimeSpan SonSystemTimeOfValidity { get; set; }

        public byte[] FormatMessage()
        {
            unchecked
            {
                // The 44 is only the initial capacity; ToArray returns just the bytes that were
                // written.
                using (var messageStream = new MemoryStream(44))
                using (var memWriter = new BinaryWriter(messageStream))
                {
                    memWriter.WriteSonSystemTime(SonSystemTime);
                    memWriter.Write((ushort) RejectionStatus);
                    memWriter.Write(MahalanobisDistance);
                    memWriter.Write((byte) ObservationType);
                    // Metres is narrowed to a 4-byte float to match the field width that the
                    // constructor reads.
                    memWriter.Write((float) ResidualDepth.Metres);
                    memWriter.WriteSonSystemTime(SonSystemTimeOfValidity);
                    return messageStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Every defined member maps to a label. Any other value throws ArgumentOutOfRangeException
        /// rather than returning a fallback.
        /// </summary>
        public static string ObservationTypeToString(ObservationMessageType messageType)
        {
            switch (messageType)
            {
                case ObservationMessageType.Keller:
                    return "Keller";
                case ObservationMessageType.PSONDEP:
                    return "PSONDEP";
                case ObservationMessageType.DigiQuartz_M:
                    return "DigiQuartz(m)";
                case ObservationMessageType.DigiQuartz_PSI:
                    return "DigiQuartz(psi)";
                case ObservationMessageType.DigiQuartz_KPA:
                    return "DigiQuartz(kPa)";
                case ObservationMessageType.NmeaDPT:
                    return "$__DPT";
                case ObservationMessageType.PRDDIGIQO:
                    return "PRDDIGIQO";
                case ObservationMessageType.Evnevio:
                    return "Evnevio";
                case ObservationMessageType.ValeportSVX2_DBAR:
                    return "Valeport SVX2(DBAR)";
                case ObservationMessageType.XDEPTH:
                    return "XDEPTH";
                default:
                    throw new ArgumentOutOfRangeException(nameof(messageType), messageType, null);
            }
        }

        /// <summary>
        /// Lazily yields one message for each recognised set bit, from the lowest bit upward. A
        /// zero bitmap yields only "None", because none of the later checks can match it.
        /// </summary>
        public static IEnumerable<string> RejectionFlagsToString(RejectionFlags flags)
        {
            if (flags == RejectionFlags.None)
            {
                yield return "None";
            }

            if (flags.HasFlag(RejectionFlags.DevInv))
            {
                yield return "Bathy (Evnevio) system devices flags not ok.";
            }

            if (flags.HasFlag(RejectionFlags.DevInv))
            {
                yield return "Quality indicator unacceptable.";
            }

            if (flags.HasFlag(RejectionFlags.Miscellaneous))
            {
                yield return "Miscellaneous problem.";
            }

            if (flags.HasFlag(RejectionFlags.TimeTagIssue))
            {
                yield return "Time tag issue.";
            }

            if (flags.HasFlag(RejectionFlags.SigmaTest))
            {
                yield return "Failed sigma test.";
            }

            if (flags.HasFlag(RejectionFlags.Disabled))
            {
                yield return "Disabled: Aiding source is disabled for AINS use.";
            }
        }
    }
}
