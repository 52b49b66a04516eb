namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Data of a /positions/{vehicle}/{solution} publish: time in Unix seconds, latitude and
    /// longitude in degrees of the CRS, height and error ellipse in metres, ellipse orientation in
    /// degrees.
    /// </summary>
    internal class Position
    {
        public double Time { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Height { get; set; }

        public int CRSCode { get; set; }

        public double SemiMajor { get; set; }

        public double SemiMinor { get; set; }

        public double Theta { get; set; }
    }
}
