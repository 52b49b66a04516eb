/*
 * Maps a speed unit to the token the format command expects; Knots and MMPS have their own tokens,
 * and every other unit, MetersPerSecond included, becomes "m".
 */
using ElleVo.Common.Units;

namespace ElleVo.IO.ValeportSV.Model803
{
    static class Model803Extensions
    {
        public static string ToOutputFormat(this SpeedUnit unit)
        {
            switch (unit)
            {
                case SpeedUnit.Knots:
                    return "knots";
                case SpeedUnit.MMPS:
                    return "mm";
                case SpeedUnit.MetersPerSecond:
                default:
                    return "m";
            }
        }
    }
}
