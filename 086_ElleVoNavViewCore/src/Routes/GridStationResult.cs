/*
 * Value type bundling a station, a depth and a projected 2D position.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public struct GridStationResult
    {
        public Length Station { get; set; }
        public Length Depth { get; set; }
        public Projected2D Position { get; set; }
    }
}
