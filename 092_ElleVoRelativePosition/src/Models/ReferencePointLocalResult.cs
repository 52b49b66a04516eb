/*
 * One reference point's fit outcome: body coordinates, measured geographic position, fitted
 * geographic position and measured-minus-fitted residuals in metres.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.RelativePosition.Models
{
    internal class ReferencePointLocalResult
    {
        public string Name { get; set; }
        public System.DateTime MeasurementTime { get; set; }
        public Engineering3D Crs1 { get; set; }
        public Geographic3D Crs2 { get; set; }
        public Geographic3D Crs1To2 { get; set; }
        public Length DeltaX { get; set; }
        public Length DeltaY { get; set; }
        public Length DeltaZ { get; set; }
    }
}
