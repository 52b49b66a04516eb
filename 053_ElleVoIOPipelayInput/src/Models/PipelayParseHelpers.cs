/*
 * Converts an easting and northing to geographic coordinates by tagging them with the CRS code of
 * the working geodesy settings, so the result depends on that setting at call time.
 */
using ElleVo.Geodetics.Extensions;
using Common = ElleVo.Common;
using Geodetics = ElleVo.Geodetics;

namespace ElleVo.IO.PipelayInput.Models
{
    static class PipelayParseHelpers
    {
        public static Common.Coordinates.Geographic2D GetPosition(Common.Units.Length easting, Common.Units.Length northing)
        {
            var projected = new Common.Coordinates.Projected2D(easting, northing) {CrsCode = Geodetics.Geodesy.Instance.Working.CrsCode };

            return projected.ToGeographic2D();
        }
    }
}
