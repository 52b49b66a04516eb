namespace ElleVo.Common.Units
{
    /// <summary>
    /// Arithmetic with a plain number of decimal degrees, and normalising a number of degrees.
    /// </summary>
    public partial struct Longitude
    {
        public static Longitude operator +(Longitude left, double degrees) => left.AddDegrees(degrees);

        public static Longitude operator -(Longitude left, double degrees) => left.AddDegrees(-degrees);

        /// <summary>
        /// The longitude of the given decimal degrees brought into the range -180 to 180.
        /// </summary>
        public static Longitude Normalize(double degrees) => new Longitude(degrees).Normalize();
    }
}
