/*
 * Holds a geodetic position as latitude, longitude and elevation in metres, each with its own
 * sigma. The unmapped properties build the shared coordinate and length types from these stored
 * doubles on every read.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElleVo.Acoustics.Models
{
    public class Geographic3DLocation
    {
        public int Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Elevation { get; set; }
        public double SigmaLat { get; set; }
        public double SigmaLon { get; set; }
        public double SigmaElevation { get; set; }

        /// <summary>
        /// These computed values are excluded from database mapping, so only the plain numeric
        /// columns are stored.
        /// </summary>
        [NotMapped]
        public Geographic2D Geographic2D
            => new Geographic2D(Latitude, Longitude);

        [NotMapped]
        public Geographic3D Geographic3D
            => new Geographic3D(Latitude, Longitude, Length.FromMetres(Elevation));

        [NotMapped]
        public Length ElevationLength
            => Length.FromMetres(Elevation);

        public Geographic3DLocation()
        {
        }
    }
}
