/*
 * Describes a camera by name, position, orientation, field of view and range. XValue and YValue
 * convert the coordinates through ToDistance, and OrientationDegrees exposes the orientation as
 * decimal degrees; none of these properties raise change notifications.
 */
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PemsChartCameraData : BindableObject, IPemsChartCameraData
    {
        public PemsChartCameraData()
        {
        }

        public string Name { get; set; }

        public Length X { get; set; }

        public Length Y { get; set; }

        public Angle Orientation { get; set; }

        public Angle Fov { get; set; }

        public Length Range { get; set; }

        public double XValue => X.ToDistance().Value;

        public double YValue => Y.ToDistance().Value;

        public double OrientationDegrees => Orientation.DecimalDegrees;
    }
}
