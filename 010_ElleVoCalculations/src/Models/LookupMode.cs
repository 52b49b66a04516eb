/*
 * Internal choice among nearest, at-least and interpolated lookup modes.
 */
namespace ElleVo.Calculations.Models
{
    internal enum LookupMode
    {
        Nearest,
        AtLeast,
        Interpolate
    }
}
