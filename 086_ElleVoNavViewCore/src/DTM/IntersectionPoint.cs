/*
 * Holds a distance, a 2D geographic position and an elevation, and renders them as one line
 * through the shared distance, elevation and coordinate formatters.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.DTM;

public class IntersectionPoint
{
    public Length Distance { get; set; }
    public Geographic2D Geographic2D { get; set; }
    public Length Elevation { get; set; }

    public override string ToString()
    {
        return "Distance: " + Distance.ToDistanceString() + ", Elevation: " + Elevation.ToElevationString() + " @ " + Geographic2D.ToFormattedString(" ");
    }
}
