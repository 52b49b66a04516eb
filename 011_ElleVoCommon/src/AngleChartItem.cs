using ElleVo.Common.ViewModel;

namespace ElleVo.Common
{
    /// <summary>
    /// One angle drawn on a polar chart (a heading needle): the angle in decimal degrees at unit
    /// distance from the centre.
    /// </summary>
    public class AngleChartItem : BindableObject
    {
        public AngleChartItem(double angle)
        {
            AngleValue = angle;
        }

        public double DistanceValue { get; set; } = 1;

        public double AngleValue { get; private set; }

        public void UpdateAngle(double angle)
        {
            AngleValue = angle;
            Refresh();
        }
    }
}
