using ElleVo.Geodetics;
using ElleVo.Common.Units;

namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Its only member asks for SSB output as latitude and longitude in radians.
    /// </summary>
    public enum OutputFormat
    {
        SSBRadiansLatLon,
    }
}
