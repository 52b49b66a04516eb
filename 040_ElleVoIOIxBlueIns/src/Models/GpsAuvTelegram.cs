/*
 * Builds a GPS fix aid for the INS in the base telegram's big-endian layout. The identifier byte
 * is taken from TelegramId, so one class serves each GPS input. A quality byte follows the
 * validity time, and the fix, geoid separation, standard deviations, covariance and latency follow
 * as doubles, giving 83 bytes with identifier and flag.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.IO.IxBlueIns.Models
{
    /// <summary>
    /// A GPS fix for the INS; the identifier is the GPS input (1, 2 or manual).
    /// </summary>
    internal class GpsAuvTelegram : AuvTelegram
    {
        public GpsTelegramId TelegramId { get; set; }
        public TimeSpan DataValidityTime { get; set; }
        public GpsQuality GpsQuality { get; set; }
        public Latitude Latitude { get; set; }
        public Longitude Longitude { get; set; }
        public Length Altitude { get; set; }
        public Length GeoidalSeparation { get; set; }
        public Length LatStdDev { get; set; }
        public Length LonStdDev { get; set; }
        public Length AltStdDev { get; set; }
        public Area LatLonCovar { get; set; }
        public TimeSpan RealtimeLatency { get; set; }
        public ValidityFlag ValidityFlag { get; set; }

        /// <summary>
        /// FormatPayload reads this for the first byte, so TelegramId must be set before
        /// formatting.
        /// </summary>
        protected override byte Id => (byte)TelegramId;

        protected override void WriteFields(List<byte> payload)
        {
            Write(payload, DataValidityTime.TotalSeconds);
            // Quality goes as one byte between validity time and latitude; the order of these
            // calls is the order on the wire.
            Write(payload, (byte)GpsQuality);
            Write(payload, Latitude.DecimalDegrees);
            Write(payload, Longitude.DecimalDegrees);
            Write(payload, Altitude.Metres);
            Write(payload, GeoidalSeparation.Metres);
            Write(payload, LatStdDev.Metres);
            Write(payload, LonStdDev.Metres);
            Write(payload, AltStdDev.Metres);
            Write(payload, LatLonCovar.SquareMetres);
            Write(payload, RealtimeLatency.TotalSeconds);
            Write(payload, (byte)ValidityFlag);
        }

        public override string ToString() =>
            $"{TelegramId} {DataValidityTime} {GpsQuality} {Latitude.DecimalDegrees:F8} {Longitude.DecimalDegrees:F8} {Altitude.Metres:F3} sd {LatStdDev.Metres:F3} {LonStdDev.Metres:F3} {AltStdDev.Metres:F3} {ValidityFlag}";
    }
}
