/*
 * Holds the conversion constants between ideal and real units, at a ratio of 300, along with the
 * derived limits for the widest width and the largest font em size.
 */
namespace ElleVo.Gis.Symbology
{
    static class Constants
    {
        public const double DefaultRealToIdeal = 300.0;
        /// <summary>
        /// This is the reciprocal of DefaultRealToIdeal: 1 / 300 = 0.00333….
        /// </summary>
        public const double DefaultIdealToReal = 0.0033333333333333335;
        public const int IdealInfiniteWidth = 1073741822;
        /// <summary>
        /// This is IdealInfiniteWidth expressed in real units: 1073741822 / 300 = 3579139.4067.
        /// </summary>
        public const double RealInfiniteWidth = 3.5791394066666667E+06;
        public const double GreatestMutiplierOfEm = 100.0;
        /// <summary>
        /// This is RealInfiniteWidth divided by GreatestMutiplierOfEm: 3579139.4067 / 100 =
        /// 35791.394067.
        /// </summary>
        public const double MaxFontEmSize = 35791.394066666669;
    }
}
