using ElleVo.Geodetics;
using ElleVo.Common.Units;

namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Its only value asks for SSB output as latitude and longitude in radians.
    /// </summary>
    public enum OutputFormat
    {
        SSBRadiansLatLon,

        /// <summary>
        /// The name FormatterFactory uses for SSBRadiansLatLon.
        /// </summary>
        SSB_Radians_LatLon = SSBRadiansLatLon
    }
}
