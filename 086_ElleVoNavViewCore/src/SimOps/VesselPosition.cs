/*
 * Holds an Mmsi number together with a Geographic2D position, with no behaviour of its own.
 */
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.SimOps;

public class VesselPosition
{
    public int Mmsi { get; set; }
    public Geographic2D Geographic2D { get; set; }
}
