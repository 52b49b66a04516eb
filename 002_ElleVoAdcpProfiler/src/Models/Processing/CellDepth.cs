/*
 * Converts a cell's offset from the sensor into an absolute depth, adding it for a down-facing
 * sensor and subtracting it otherwise.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class CellDepth
    {
        readonly Orientation orientation;
        readonly double scaleFactor;
        readonly double sensorDepth;

        public CellDepth(Orientation orientation, double sensorDepth)
        {
            this.orientation = orientation;
            scaleFactor = orientation == Orientation.DownFacing ? 1.0 : -1.0;
            this.sensorDepth = sensorDepth;
        }

        public double CalcCellDepth(DepthCell cell)
        {
            // Example: a sensor depth of 2.0 and an offset of 1.5 give 3.5 when down-facing and
            // 0.5 otherwise.
            return sensorDepth + cell.DepthOffset * scaleFactor;
        }
    }
}
