/*
 * One parsed CSV position: easting, northing, an optional heading and the uncertainty values used
 * to build an error ellipse. By default the standard deviations are 1 m each and the covariance is
 * zero.
 */
namespace ElleVo.Gis.CsvLayer
{
    using ElleVo.Common;
    using ElleVo.Common.Units;

    internal class EnItem
    {
        public Length Easting { get; set; }
        public Length Northing { get; set; }
        public Angle Heading { get; set; }
        public Length StdEasting { get; set; } = Length.FromMetres(1.0);
        public Length StdNorthing { get; set; } = Length.FromMetres(1.0);
        public Area CovLatitudeLongitude { get; set; } = Area.Zero;

        public ErrorEllipse ToErrorEllipse()
        {
            return new ErrorEllipse(this.StdEasting, this.StdNorthing, this.CovLatitudeLongitude);
        }
    }
}
