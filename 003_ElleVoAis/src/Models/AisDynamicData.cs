using System;
using ElleVo.Common.Ais;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The latest position report of a target in units: WGS84 position (and the same in the working
    /// CRS), heading, course, speed, rate of turn and navigational status.
    /// </summary>
    internal class AisDynamicData
    {
        private readonly Lazy<Geographic2D> lazyWorkingGeographic2D;

        public AisDynamicData(ICommonDynamic data)
        {
            MMSI = data.Mmsi;
            UtcPositionLastUpdated = data.UtcTime;
            Latitude = new Latitude(data.Latitude);
            Longitude = new Longitude(data.Longitude);
            Wgs84 = new Geographic2D(data.Latitude, data.Longitude, GeodeticConstants.WGS84Geo2DCrsCode);
            // Reprojected on first use, so a report costs no transformation until it is drawn.
            lazyWorkingGeographic2D = new Lazy<Geographic2D>(() => Geodesy.Instance.WGS84.ToWorking(Wgs84));
            Heading = Angle.FromDegrees(data.Hdg);
            Course = Angle.FromDegrees(data.Cog);
            Speed = Speed.FromKnots(data.Sog);
            // Position reports of surface vessels carry no altitude.
            Altitude = Length.Zero;

            // Only Class A reports carry rate of turn and navigational status.
            if (data is AisMessageDynamic message)
            {
                RateOfTurn = double.IsNaN(message.Rot) ? AngularVelocity.Invalid : AngularVelocity.FromUnit(message.Rot, AngularVelocityUnit.DEG_PER_M);
                NavigationStatus = message.NavigationStatus;
            }
            else
            {
                RateOfTurn = AngularVelocity.Invalid;
                NavigationStatus = AisNavigationStatus.NotDefined;
            }
        }

        public uint MMSI { get; }

        public DateTime UtcPositionLastUpdated { get; }

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        /// <summary>
        /// The position as reported, in WGS84.
        /// </summary>
        public Geographic2D Wgs84 { get; }

        /// <summary>
        /// The position in the working CRS.
        /// </summary>
        public Geographic2D WorkingGeographic2D => lazyWorkingGeographic2D.Value;

        public Length Altitude { get; }

        /// <summary>
        /// True heading; invalid when not available.
        /// </summary>
        public Angle Heading { get; }

        /// <summary>
        /// Course over ground; invalid when not available.
        /// </summary>
        public Angle Course { get; }

        /// <summary>
        /// The heading, or the course over ground when the vessel sends no heading.
        /// </summary>
        public Angle HeadingOrCourse => Heading.IsValid ? Heading : Course;

        public Speed Speed { get; }

        public AngularVelocity RateOfTurn { get; }

        public AisNavigationStatus NavigationStatus { get; }
    }
}
