using System;

namespace ElleVo.Common.Ais
{
    /// <summary>
    /// An AIS Class A position report (message types 1, 2 and 3).
    /// </summary>
    public class AisPositionReportClassA
    {
        public uint MessageType { get; set; }

        public uint RepeatIndicator { get; set; }

        public uint Mmsi { get; set; }

        public AisNavigationStatus NavigationStatus { get; set; }

        /// <summary>
        /// Rate of turn in degrees per minute; NaN when not available.
        /// </summary>
        public double Rot { get; set; }

        /// <summary>
        /// Speed over ground in knots; NaN when not available.
        /// </summary>
        public double Sog { get; set; }

        public bool Accuracy { get; set; }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public double Cog { get; set; }

        public double Hdg { get; set; }

        public uint TimeStamp { get; set; }

        public ManeuverIndicator ManeuverIndicator { get; set; }

        public bool Raim { get; set; }

        public uint RadioStatus { get; set; }

        public DateTime UtcTime { get; set; }

        /// <summary>
        /// Sets Rot from the raw 8-bit rate-of-turn field: ROT = (raw / 4.733)^2 degrees per minute,
        /// keeping the sign of raw; -128 means not available, ±127 a turn above 5 degrees per 30 s
        /// with no turn indicator (given as ±708, the largest value the formula gives).
        /// </summary>
        public void DecodeRateOfTurn(int raw)
        {
            if (raw == -128)
            {
                Rot = double.NaN;
                return;
            }
            var rate = raw / 4.733;
            Rot = Math.Sign(raw) * rate * rate;
        }
    }
}
