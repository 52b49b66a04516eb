/*
 * Decodes a fixed 30-byte GPS position observation status record into typed properties: a time
 * tag, a rejection bitmap, a Mahalanobis distance, latitude, longitude and depth residuals, and a
 * time of validity. All parsing happens once in the constructor, which reads each field at a fixed
 * offset from the start of the record. IsValid, IsEnabled and RejectionStatusMessage are derived
 * from the decoded bitmap alone, and together with the residuals they serve the
 * IPositionObservationStatus contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class GpsPositionObservationStatus : DataSentence, IPositionObservationStatus
    {
        public RejectionFlags rejectionFlags;

        /// <summary>
        ///     Rejection Flag Message Mapping
        /// </summary>
        public static Dictionary<int, string> RejectionFlagMessages => new Dictionary<int, string>
        {
            {16, "GPS accuracy metrics (e.g. NMEA GST) configured for use and not available"},
            {32, "GGA quality indicator unacceptable"},
            {4096, "Miscellaneous"},
            {8192, "Time tag issue"},
            {16384, "Observation failed Kalman statistical testing"},
            {32768, "Aiding source is disabled for AINS use (but still generating data)"}
        };

        public GpsPositionObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            //generic message structure
            if (count != 30)
            {
                throw new FormatException();
            }

            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            var rejectionFlagBitMap = BitConverter.ToUInt16(buffer, offset + 6);
            // If any set bit has no named member, Enum.ToString renders the whole value as a
            // number in RejectionStatusMessage.
            RejectionStatus = (RejectionFlags) rejectionFlagBitMap;
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            ResidualLat = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 12));
            ResidualLon = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 16));
            ResidualDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + 20));
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 24, count);
        }

        public TimeSpan SonSystemTime { get; private set; }
        public RejectionFlags RejectionStatus { get; private set; }
        public float MahalanobisDistance { get; private set; }
        public Angle ResidualLat { get; set; }
        public Angle ResidualLon { get; set; }
        /// <summary>
        /// True only when no rejection bit at all is set, so a disabled source is never valid.
        /// </summary>
        public bool IsValid => RejectionStatus == RejectionFlags.None;

        public string RejectionStatusMessage => RejectionStatus.ToString();

        public Length ResidualDepth { get; set; }
        public bool IsEnabled => !RejectionStatus.HasFlag(RejectionFlags.Disabled);
        public TimeSpan SonSystemTimeOfValidity { get; set; }

        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0,

            [Description("GPS accuracy metrics (e.g. NMEA GST) configured for use and not available")]
            QualNa = 1 << 4,

            [Description("NMEA GGA quality indicator unacceptable")]
            QI = 1 << 5,

            [Description("Miscellaneous problem")] Miscellaneous = 1 << 12,
            [Description("Time tag issue")] TimeTagIssue = 1 << 13,
            [Description("Failed sigma test")] SigmaTest = 1 << 14,

            [Description("Aiding source disabled")]
            Disabled = 1 << 15
        }
    }
}
