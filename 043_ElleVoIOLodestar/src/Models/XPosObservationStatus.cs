/*
 * Decodes a position observation status record into read-only properties in its constructor and
 * exposes them through IPositionObservationStatus. The fields are read at fixed offsets from the
 * given start. The validity flags and messages are derived from the rejection bitmap alone.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    internal class XPosObservationStatus : DataSentence, IPositionObservationStatus
    {
        #region enums

        [Flags]
        public enum RejectionFlags : ushort
        {
            None = 0,

            Missing3dData = 8,

            QualityValueUnavailable = 16,

            QualityIndicatorUnacceptable = 32,

            Miscellaneous = 4096,
            TimeTagIssue = 8192,
            FailedSigmaTest = 16384,

            Disabled = 32768
        }

        #endregion

        public XPosObservationStatus(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            // Layout: a 6-byte time tag, flags at 6, a float distance at 8, a source byte at 12,
            // residual floats at 13, 17 and 21, and a 6-byte validity time at 25, for 31 bytes in
            // all.
            SystemTime = systemTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            RejectionStatus = (RejectionFlags) BitConverter.ToUInt16(buffer, offset + 6);
            MahalanobisDistance = BitConverter.ToSingle(buffer, offset + 8);
            ObsSource = (XposObservationSource) buffer[offset + 12];
            ResidualLat = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 13));
            ResidualLon = Angle.FromRadians(BitConverter.ToSingle(buffer, offset + 17));
            ResidualDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + 21));
            SonSystemTimeOfValidity = Utilities.ParseUint48TimeSpan(buffer, offset + 25, count);
        }

        #region Observed Properties

        public TimeSpan SonSystemTime { get; private set; }
        public RejectionFlags RejectionStatus { get; private set; }
        public float MahalanobisDistance { get; private set; }
        /// <summary>
        /// These properties are get-only, so their values are fixed once the constructor has run.
        /// </summary>
        public XposObservationSource ObsSource { get; }
        public Angle ResidualLat { get; }
        public Angle ResidualLon { get; }

        #endregion

        #region IPositionObservation

        /// <summary>
        /// Any set bit, including Disabled, makes the observation invalid; IsEnabled checks bit 15
        /// alone.
        /// </summary>
        public bool IsValid => RejectionStatus == RejectionFlags.None;

        public string RejectionStatusMessage => RejectionStatus.ToString();

        public Length ResidualDepth { get; }
        public bool IsEnabled => !RejectionStatus.HasFlag(RejectionFlags.Disabled);

        public TimeSpan SonSystemTimeOfValidity { get; }

        #endregion
    }
}
