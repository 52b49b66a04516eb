/*
 * Reads and writes a fixed 44-byte binary DVL observation status record. The constructor rejects
 * any other length, then takes each field from a fixed offset: a 6-byte time, a 16-bit rejection
 * mask, a float Mahalanobis distance, a second 6-byte time, a group id, a type byte, five floats
 * in metres per second and a 32-bit beam rejection mask. FormatMessage writes the same fields in
 * the same order, so a parsed record can be re-encoded; SystemTime is not part of the bytes. The
 * nested enums name the bits of the masks and the type byte, and RejectionFlagsToString turns a
 * mask into readable lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class DvlObservationStatus : DataSentence
    {
        /// <summary>
        /// Leaves every field at its default; properties can then be set before calling
        /// FormatMessage.
        /// </summary>
        public DvlObservationStatus()
            : base()
        {
        }
        /// <summary>
        /// Instantiate an object from raw message
        /// </summary>
        /// <param name="systemTime">System Time of message</param>
        /// <param name="buffer">Message buffer</param>
        /// <param name="offset">Offset of message data in buffer</param>
        public DvlObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count) 
        {
            //0008 TYPE DVL Observation Status
            //0000  10 00   8208 43 0B 04 00 00 00
            //0010  2F 00 00 00 B0 E6 BF 00 00 20 03 00 00 72 45 00 00  /............rE..
            //0020  F8 45 00 00 F8 45 00 00 F8 45 00 00 F8 45 00 00 FF  .E...E...E...E...
            
            if (count != sizeof(int) * 11)
                throw new FormatException();

            this.SystemTime = systemTime;
            this.SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);

            // Bytes 6–7; BitConverter reads in the platform's byte order, as do all the reads
            // below.
            this.RejectionStatus = (RejectionFlags)BitConverter.ToUInt16(buffer, offset + 6);
            this.MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);

            // Bytes 12–17 hold the time of validity, directly after the 4-byte distance at 8–11.
            this.SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 12, count);
            
            this.GroupId = buffer[offset + 18];
            // Byte 19 packs the DVL message type in its low six bits and two flags in the top
            // bits; MessageType extracts the type.
            this.ObservationType = (ObservationMessageType) buffer[offset + 19];

            this.SoundVelocity = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 20));
            this.Residual1 = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 24));
            this.Residual2 = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 28));
            this.Residual3 = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 32));
            this.Residual4 = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + 36));

            // Bytes 40–43, the last four of the 44-byte record.
            this.BeamRejectionStatus = (BeamRejectionStatusFlags)BitConverter.ToUInt32(buffer, offset + 40);
        }

        public byte[] FormatMessage()
        {
            // Initial capacity 0x2C matches the 44 bytes written below; the trailing numbers are
            // running byte totals.
            using (var stm = new MemoryStream(0x2C))
            {
                // The writer is disposed before ToArray, which still returns all written bytes
                // from a closed MemoryStream.
                using (var writer = new BinaryWriter(stm))
                {
                    writer.WriteSonSystemTime(SonSystemTime); //6
                    writer.Write((ushort) RejectionStatus); //8
                    writer.Write((float) MahalanobisDistance); //12
                    writer.WriteSonSystemTime(SonSystemTimeOfValidity); //18
                    writer.Write(GroupId); //19
                    writer.Write((byte)ObservationType); //20
                    // Speeds are narrowed to float, so precision beyond single precision is lost
                    // on re-encoding.
                    writer.Write((float)SoundVelocity.MetresPerSecond); //24
                    writer.Write((float)Residual1.MetresPerSecond); //28
                    writer.Write((float)Residual2.MetresPerSecond); //32
                    writer.Write((float)Residual3.MetresPerSecond); //36
                    writer.Write((float)Residual4.MetresPerSecond); //40
                    writer.Write((uint)BeamRejectionStatus); //44
                }
                return stm.ToArray();
            }
        }

        /// <summary>
        /// Bits 0, 1, 10 and 11 have no name and produce no text in RejectionFlagsToString.
        /// </summary>
        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0x0000,
            SvsBad = 1 << 2,
            CfgNotSupported = 1 << 3,
            ErrorVel = 1 << 4,
            BottomStatusBad = 1 << 5,
            ZeroBeamRange = 1 << 6,
            ZeroVelocity = 1 << 7,
            TimeOut = 1 << 8,
            VelocityChangeUnreasonable = 1 << 9,
            Miscellaneous = 1 << 12,
            TimeTagIssue = 1 << 13,
            FailedSigmaTest = 1 << 14,
            Disabled = 1 << 15
        }

        /// <summary>
        /// Values carried in the low six bits of the observation type byte.
        /// </summary>
        public enum DvlMessageType : byte
        {
            GenericPd4 = 0,
            GenericPd5 = 1,
            GenericPd0 = 2,
            LinkQuestPd4 = 8,
            SyrinxASONDV = 19
        }

        /// <summary>
        /// DvlMessageType here is the 0x3F mask over the low six bits, not a single flag.
        /// </summary>
        [Flags]
        public enum ObservationMessageType : byte
        {
            DvlMessageType = 0x3F,
            IsWaterTrack = 0x40,
            IsBeam = 0x80
        }

        /// <summary>
        /// Eight checks, each with one bit per beam; the trailing digit is the beam number, 1 to 4.
        /// </summary>
        [Flags]
        public enum BeamRejectionStatusFlags : uint
        {
            Sig1 = 1u << 0,
            Sig2 = 1u << 1,
            Sig3 = 1u << 2,
            Sig4 = 1u << 3,
            DvlRep1 = 1u << 4,
            DvlRep2 = 1u << 5,
            DvlRep3 = 1u << 6,
            DvlRep4 = 1u << 7,
            TimeOut1 = 1u << 8,
            TimeOut2 = 1u << 9,
            TimeOut3 = 1u << 10,
            TimeOut4 = 1u << 11,
            VelocityChangeUnreasonable1 = 1u << 12,
            VelocityChangeUnreasonable2 = 1u << 13,
            VelocityChangeUnreasonable3 = 1u << 14,
            VelocityChangeUnreasonable4 = 1u << 15,
            CrossCorrelation1 = 1u << 16,
            CrossCorrelation2 = 1u << 17,
            CrossCorrelation3 = 1u << 18,
            CrossCorrelation4 = 1u << 19,
            Snr1 = 1u << 20,
            Snr2 = 1u << 21,
            Snr3 = 1u << 22,
            Snr4 = 1u << 23,
            SignalLevel1 = 1u << 24,
            SignalLevel2 = 1u << 25,
            SignalLevel3 = 1u << 26,
            SignalLevel4 = 1u << 27,
            BeamVelocityError1 = 1u << 28,
            BeamVelocityError2 = 1u << 29,
            BeamVelocityError3 = 1u << 30,
            BeamVelocityError4 = 1u << 31
        }

        public TimeSpan SonSystemTime { get; set; }
        public RejectionFlags RejectionStatus { get; set; }
        public float MahalanobisDistance { get; set; }
        public TimeSpan SonSystemTimeOfValidity { get; set; }
        public byte GroupId { get; set; }
        public ObservationMessageType ObservationType { get; set; }
        /// <summary>
        /// For example a type byte of 0x48 gives 0x08, LinkQuestPd4, with IsWaterTrack set.
        /// </summary>
        public DvlMessageType MessageType => (DvlMessageType) ((byte) ObservationType & 0x3F);
        public Speed SoundVelocity { get; set; }
        public Speed Residual1 { get; set; }
        public Speed Residual2 { get; set; }
        public Speed Residual3 { get; set; }
        public Speed Residual4 { get; set; }
        public BeamRejectionStatusFlags BeamRejectionStatus { get; set; }

        /// <summary>
        /// Yields one line per set named bit, in bit order, so 0x4010 gives "ErrorVel." then
        /// "Failed sigma test."; a zero mask yields only "None".
        /// </summary>
        public static IEnumerable<string> RejectionFlagsToString(RejectionFlags flags)
        {
            if (flags == 0)
                yield return "None";
            if (flags.HasFlag(RejectionFlags.SvsBad))
                yield return "SVS bad (no good SVS observation in previous 60s.)";
            if (flags.HasFlag(RejectionFlags.CfgNotSupported))
                yield return "Sensor configuration unsupported.";
            if (flags.HasFlag(RejectionFlags.ErrorVel))
                yield return "ErrorVel.";
            if (flags.HasFlag(RejectionFlags.BottomStatusBad))
                yield return "Bottom status bad.";
            if (flags.HasFlag(RejectionFlags.ZeroBeamRange))
                yield return "Zero beam range detected (no range measured on 1 or more beams).";
            if (flags.HasFlag(RejectionFlags.ZeroVelocity))
                yield return "Zero velocity measured (can be an outlier due to sensor error).";
            if (flags.HasFlag(RejectionFlags.TimeOut))
                yield return "Timeout – too long since last valid observation.";
            if (flags.HasFlag(RejectionFlags.VelocityChangeUnreasonable))
                yield return "Velocity change unreasonable (since previous valid observation).";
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
