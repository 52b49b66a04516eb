/*
 * Builds a USBL fix aid for the INS with identifier 0x11. An 8-byte ASCII beacon code comes first,
 * then validity time, position, standard deviations, covariance and latency as big-endian doubles,
 * then the validity flag byte, 82 bytes in all.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElleVo.Common.Units;

namespace ElleVo.IO.IxBlueIns.Models
{
    /// <summary>
    /// A USBL fix of one beacon for the INS; the beacon code goes as 8 ASCII bytes, space-padded.
    /// </summary>
    internal class UsblAuvTelegram : AuvTelegram
    {
        public string BeaconId { get; set; }
        public TimeSpan DataValidityTime { get; set; }
        public Latitude Latitude { get; set; }
        public Longitude Longitude { get; set; }
        public Length Altitude { get; set; }
        public Length LatStdDev { get; set; }
        public Length LonStdDev { get; set; }
        public Length AltStdDev { get; set; }
        public Area LatLonCovar { get; set; }
        public TimeSpan RealtimeLatency { get; set; }
        public ValidityFlag ValidityFlag { get; set; }

        protected override byte Id => 0x11;

        protected override void WriteFields(List<byte> payload)
        {
            // A null code becomes empty, and the code is padded with spaces and cut to 8
            // characters: "AB" is sent with six trailing spaces, and "BEACON123" loses its final
            // "3". Non-ASCII characters encode as '?'.
            payload.AddRange(Encoding.ASCII.GetBytes((BeaconId ?? string.Empty).PadRight(8).Substring(0, 8)));
            Write(payload, DataValidityTime.TotalSeconds);
            Write(payload, Latitude.DecimalDegrees);
            Write(payload, Longitude.DecimalDegrees);
            Write(payload, Altitude.Metres);
            Write(payload, LatStdDev.Metres);
            Write(payload, LonStdDev.Metres);
            Write(payload, AltStdDev.Metres);
            Write(payload, LatLonCovar.SquareMetres);
            Write(payload, RealtimeLatency.TotalSeconds);
            Write(payload, (byte)ValidityFlag);
        }

        public override string ToString() =>
            $"USBL {BeaconId} {DataValidityTime} {Latitude.DecimalDegrees:F8} {Longitude.DecimalDegrees:F8} {Altitude.Metres:F3} sd {LatStdDev.Metres:F3} {LonStdDev.Metres:F3} {AltStdDev.Metres:F3} {ValidityFlag}";
    }
}
