/*
 * Each member's comment gives its character code; the enum values themselves are 0 to 3, not those
 * characters.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum SsbCoordinateSystem
    {
        Cartesian,          // = 'X'
        Polar,              // = 'P'
        Utm,                // = 'G'
        Radians,            // = 'R'
    }
}
