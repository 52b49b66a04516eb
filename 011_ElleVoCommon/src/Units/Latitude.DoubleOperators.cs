/*
 * Shifts or compares a latitude against plain decimal degrees; + and - go through AddDegrees, and
 * comparisons read the stored value directly.
 */
namespace ElleVo.Common.Units
{
    /// <summary>
    /// Arithmetic and comparison with a plain number of decimal degrees.
    /// </summary>
    public partial struct Latitude
    {
        public static Latitude operator +(Latitude left, double degrees) => left.AddDegrees(degrees);

        public static Latitude operator -(Latitude left, double degrees) => left.AddDegrees(-degrees);

        /// <summary>
        /// Exact comparison: an invalid (NaN) latitude never equals any number, unlike
        /// Latitude.Equals between two invalid latitudes.
        /// </summary>
        public static bool operator ==(Latitude left, double degrees) => left.value == degrees;

        public static bool operator !=(Latitude left, double degrees) => left.value != degrees;

        public static bool operator <(Latitude left, double degrees) => left.value < degrees;

        public static bool operator >(Latitude left, double degrees) => left.value > degrees;
    }
}
