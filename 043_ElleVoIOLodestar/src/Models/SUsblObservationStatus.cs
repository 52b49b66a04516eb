/*
 * Decodes and re-encodes a fixed 33-byte observation status record that carries a beacon
 * identifier and latitude, longitude and depth residuals, and turns its rejection bitmap into
 * text. The constructor reads each field at a fixed offset, and FormatMessage writes them back in
 * the same order. RejectionFlagsToString feeds RejectionStatusDisplayText, while IsValid and
 * IsEnabled test the bitmap directly for the IPositionObservationStatus contract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class SUsblObservationStatus : DataSentence, IPositionObservationStatus
    {
        public enum ObservationMessageType : byte
        {
            GGA,
            PSIMSSB
        }

        [Flags]
        public enum RejectionFlags : ushort
        {
            None,
            Rejected = 1 << 3,

            BeaconInfoMission = 1 << 9,

            Miscellaneous = 1 << 12,

            TimeTagIssue = 1 << 13,

            FailedSigmaTest = 1 << 14,

            Disabled = 1 << 15
        }

        /// <summary>
        /// Lazily yields one message for each recognised set bit, from bit 3 upward. A zero bitmap
        /// yields only "None", and unnamed bits produce nothing.
        /// </summary>
        public static IEnumerable<string> RejectionFlagsToString(RejectionFlags flags)
        {
            if (flags == RejectionFlags.None)
            {
                yield return "None";
            }

            if (flags.HasFlag(RejectionFlags.Rejected))
            {
                yield return "Rejected based on message data.";
            }

            if (flags.HasFlag(RejectionFlags.BeaconInfoMission))
            {
                yield return "Beacon information is missing.";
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

    public SUsblObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag, flags at 6, a float distance at 8, a 2-byte beacon id at
            // 12, a type byte at 14, floats at 15, 19 and 23, and a 6-byte validity time at 27,
            // ending at 33.
            if (count != 33)
            {
                throw new FormatException();
            }

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            RejectionStatus = (RejectionFlags) BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            BeaconId = BitConverter.ToUInt16(buffer, offset + 12);
            // Cast without range checking, so values other than 0 and 1 are kept as unnamed
            // members.
            ObservationType = (ObservationMessageType) buffer[offset + 14];
            ResidualLat = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 15));
            ResidualLon = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 19));
            ResidualDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + 23));
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 27, count);
        }

        public SUsblObservationStatus()
        {
        }

        public byte[] FormatMessage()
        {
            // Writes the fields in the same order and widths that the constructor reads. Angles go
            // out in radians and depth in metres, each narrowed to a float.
            using (var messageStream = new MemoryStream(33))
            using (var memWriter = new BinaryWriter(messageStream))
            {
                memWriter.WriteSonSystemTime(SonSystemTime);
                memWriter.Write((short) RejectionStatus);
                memWriter.Write(MahalanobisDistance);
                memWriter.Write(BeaconId);
                memWriter.Write((byte) ObservationType);
                memWriter.Write((float) ResidualLat.Radians);
                memWriter.Write((float) ResidualLon.Radians);
                memWriter.Write((float) ResidualDepth.Metres);
                memWriter.WriteSonSystemTime(SonSystemTimeOfValidity);
                return messageStream.ToArray();
            }
        }

        public TimeSpan SonSystemTime { get; set; }
        public RejectionFlags RejectionStatus { get; set; }

        /// <summary>
        /// Joins the per-flag messages. For example, bits 3 and 14 joined with ", " give "Rejected
        /// based on message data., Failed sigma test."
        /// </summary>
        public string RejectionStatusDisplayText(string separator)
        {
            return string.Join(separator, RejectionFlagsToString(RejectionStatus));
        }
        public float MahalanobisDistance { get; set; }
        public ushort BeaconId { get; set; }
        public ObservationMessageType ObservationType { get; set; }
        public Angle ResidualLat { get; set; }
        public Angle ResidualLon { get; set; }
        /// <summary>
        /// True only for an all-clear bitmap, so any rejection bit, including Disabled, makes the
        /// observation invalid.
        /// </summary>
        public bool IsValid => RejectionStatus == RejectionFlags.None;

        public string RejectionStatusMessage => RejectionStatus.ToString();

        public Length ResidualDepth { get; set; }
        /// <summary>
        /// False only when bit 15 is set; the other rejection bits still leave the source counted
        /// as enabled.
        /// </summary>
        public bool IsEnabled => !RejectionStatus.HasFlag(RejectionFlags.Disabled);

        public TimeSpan SonSystemTimeOfValidity { get; set; }
    }
}
