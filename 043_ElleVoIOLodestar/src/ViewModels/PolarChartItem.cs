using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// A fixed point of the polar plot, given as distance from the centre and angle in decimal
    /// degrees.
    /// </summary>
    public class PolarChartItem : BindableObject
    {
        public PolarChartItem(double distance, double angle)
        {
            DistanceValue = distance;
            AngleValue = angle;
        }

        public double DistanceValue { get; }

        public double AngleValue { get; }
    }
}
