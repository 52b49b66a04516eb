/*
 * Holds one navigation record: a timestamp, position, attitude and velocities, their standard
 * deviations, and two covariances. Most values are typed quantities from the common unit library.
 * ToErrorEllipse turns the horizontal deviations into an error ellipse.
 */
namespace ElleVo.Gis.NavLab
{
    using System;
    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Units;

    /// <summary>
    /// One record of a NavLab navigation file, as NavLabData reads it.
    /// </summary>
    internal class NavLabItem
    {
        public DateTimeOffset TimeStamp { get; set; }
        public Latitude Latitude { get; set; }
        public Longitude Longitude { get; set; }
        public Length Elevation { get; set; }
        public Angle Roll { get; set; }
        public Angle Pitch { get; set; }
        public Angle Heading { get; set; }
        public Speed VelocityNorth { get; set; }
        public Speed VelocityEast { get; set; }
        public Speed VelocityDown { get; set; }
        public Length StdLatitude { get; set; }
        public Length StdLongitude { get; set; }
        public Length StdElevation { get; set; }
        /// <summary>
        /// This covariance is a product of two lengths, which is why it is held as an Area.
        /// </summary>
        public Area CovLatitudeLongitude { get; set; }
        public Angle StdRoll { get; set; }
        public Angle StdPitch { get; set; }
        public Angle StdHeading { get; set; }
        public Speed StdVelocityNorth { get; set; }
        public Speed StdVelocityEast { get; set; }
        public Speed StdVelocityDown { get; set; }
        /// <summary>
        /// Unlike the position covariance, this one is a plain double with no unit attached.
        /// </summary>
        public double CovVelocityNVelocityE { get; set; }

        /// <summary>
        /// The horizontal error ellipse: east deviation along x, north deviation along y.
        /// </summary>
        public ErrorEllipse ToErrorEllipse()
        {
            // Argument order matters: the longitude (east) deviation comes first and the latitude
            // (north) deviation second, matching the ellipse's x and y.
            return new ErrorEllipse(this.StdLongitude, this.StdLatitude, this.CovLatitudeLongitude);
        }
    }
}
