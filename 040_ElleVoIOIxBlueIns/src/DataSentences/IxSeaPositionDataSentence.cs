using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Position: latitude and longitude in degrees in the INS's CRS, altitude in metres.
    /// </summary>
    public class IxSeaPositionDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Latitude, Longitude, Altitude, MaxLength };

        public const string Header = "POSITI";

        /// <summary>
        /// Fewer than five fields throws. The position is tagged with the reprojector's source CRS
        /// (InsWorking) and reprojected into the working CRS (Working); a missing coordinate leaves
        /// both invalid.
        /// </summary>
        public IxSeaPositionDataSentence(TimeSpan systemTime, string[] split, IReprojector reprojector) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            InsWorking = Geographic2D.Invalid;
            Working = Geographic2D.Invalid;

            var lat = IxSeaFields.Double(split, (int)MessageFields.Latitude);
            var lon = IxSeaFields.Double(split, (int)MessageFields.Longitude);
            Latitude = lat.HasValue ? new Latitude(lat.Value) : Latitude.Invalid;
            Longitude = lon.HasValue ? new Longitude(lon.Value) : Longitude.Invalid;
            if (lat.HasValue && lon.HasValue)
            {
                InsWorking = new Geographic2D(new Latitude(lat.Value), new Longitude(lon.Value), reprojector.SourceCrsId);
                Working = (Geographic2D)reprojector.Reproject(InsWorking);
            }

            var altitude = IxSeaFields.Double(split, (int)MessageFields.Altitude);
            Altitude = altitude.HasValue ? Length.FromMetres(altitude.Value) : Length.Invalid;
        }

        public Latitude Latitude { get; protected set; }

        public Longitude Longitude { get; protected set; }

        public Geographic2D InsWorking { get; protected set; }

        public Geographic2D Working { get; protected set; }

        public Length Altitude { get; protected set; }
    }
}
