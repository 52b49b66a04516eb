using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.IO.Rov
{
    /// <summary>
    /// The position format of the plow output lines (Arado, and Nereus which shares it): a signed
    /// degrees-and-decimal-minutes number DDDMM.mmm, e.g. 51.5° with 3 decimals gives "5130.000"
    /// and -3.25° gives "-315.000".
    /// </summary>
    internal static class AradoFormatExtensions
    {
        public static string ToAradoFormat(this Latitude latitude, int decimals)
        {
            return latitude.DecimalDegrees.ToAradoFormat(decimals);
        }

        public static string ToAradoFormat(this Longitude longitude, int decimals)
        {
            return longitude.DecimalDegrees.ToAradoFormat(decimals);
        }

        /// <summary>
        /// Both parts keep the sign of the value (the cast truncates toward zero and % keeps the
        /// dividend's sign), so whole * 100 + fraction * 60 is the signed DDDMM.mmm number.
        /// </summary>
        private static string ToAradoFormat(this double decimalDegrees, int decimals)
        {
            var whole = (int)decimalDegrees;
            var fraction = decimalDegrees % 1d;
            var degreesMinutes = whole * 100 + fraction * 60;
            return degreesMinutes.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
    }
}
