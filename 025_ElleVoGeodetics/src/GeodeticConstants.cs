/*
 * Collects named integer codes for geographic and projected reference systems and for
 * mean-sea-level height units as compile-time constants.
 */
namespace ElleVo.Geodetics
{
    public static class GeodeticConstants
    {
        public const int WGS84Geo2DCrsCode = 4326;
        public const int ITRF2008Geo2DCrsCode = 8999;
        public const int ITRF2014Geo2DCrsCode = 9000;
        public const int ITRF2020Geo2DCrsCode = 9990;
        public const int WGS84WorldMercatorCrsCode = 3395;
        public const int MslMetersCode = 5714;
        public const int MslFeetCode = 33000;
        public const int MslUsFeetCode = 33001;
    }
}
