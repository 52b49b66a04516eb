using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// GPS 1 input as the INS received it: latitude and longitude in degrees, height in metres,
    /// the validity time and the GGA quality code.
    /// </summary>
    public class IxSeaGps1DataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Latitude, Longitude, Height, ValidityTime, Quality, MaxLength };

        public const string Header = "GPSIN_";

        /// <summary>
        /// Fewer than five fields throws. The position is reprojected into the working CRS; a
        /// missing coordinate leaves it invalid.
        /// </summary>
        public IxSeaGps1DataSentence(TimeSpan systemTime, string[] split, IReprojector reprojector) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.ValidityTime)
            {
                throw new ArgumentOutOfRangeException();
            }

            Geographic2DWorking = Geographic2D.Invalid;
            var lat = IxSeaFields.Double(split, (int)MessageFields.Latitude);
            var lon = IxSeaFields.Double(split, (int)MessageFields.Longitude);
            if (lat.HasValue && lon.HasValue)
            {
                Geographic2DWorking = (Geographic2D)reprojector.Reproject(new Geographic2D(new Latitude(lat.Value), new Longitude(lon.Value), reprojector.SourceCrsId));
            }

            var height = IxSeaFields.Double(split, (int)MessageFields.Height);
            Height = height.HasValue ? Length.FromMetres(height.Value) : Length.Invalid;
            ValidityTime = IxSeaFields.Time(split, (int)MessageFields.ValidityTime);
            var quality = IxSeaFields.Double(split, (int)MessageFields.Quality);
            Quality = quality >= 0 && quality <= 6 ? (GpsQuality)(byte)quality.Value : GpsQuality.Invalid;
        }

        public Geographic2D Geographic2DWorking { get; protected set; }

        public Length Height { get; protected set; }

        public TimeSpan ValidityTime { get; protected set; }

        public GpsQuality Quality { get; protected set; }
    }
}
