using System;
using ElleVo.Common.Ais;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The position part of any AIS position report (Class A types 1-3, Class B type 18), the form
    /// in which positions are kept, published to the repository cache and read back.
    /// </summary>
    internal class AisMessageDynamic : IAisMessage, ICommonDynamic
    {
        public static AisMessageDynamic Create(AisPositionReportClassA report)
        {
            return new AisMessageDynamic
            {
                Mmsi = report.Mmsi,
                NavigationStatus = report.NavigationStatus,
                Rot = report.Rot,
                Sog = report.Sog,
                Accuracy = report.Accuracy,
                Longitude = report.Longitude,
                Latitude = report.Latitude,
                Cog = report.Cog,
                Hdg = report.Hdg,
                UtcTime = report.UtcTime
            };
        }

        /// <summary>
        /// A Class B report carries no rate of turn and no navigational status.
        /// </summary>
        public static AisMessageDynamic Create(AisMessageType18 report)
        {
            return new AisMessageDynamic
            {
                Mmsi = report.Mmsi,
                NavigationStatus = AisNavigationStatus.NotDefined,
                Rot = double.NaN,
                Sog = report.Sog,
                Accuracy = report.Accuracy,
                Longitude = report.Longitude,
                Latitude = report.Latitude,
                Cog = report.Cog,
                Hdg = report.Hdg,
                UtcTime = report.UtcTime,
                StaticHash = report.StaticHash
            };
        }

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

        /// <summary>
        /// Course over ground in degrees; NaN when not available.
        /// </summary>
        public double Cog { get; set; }

        /// <summary>
        /// True heading in degrees; NaN when not available.
        /// </summary>
        public double Hdg { get; set; }

        public DateTime UtcTime { get; set; }

        public int StaticHash { get; set; }
    }
}
