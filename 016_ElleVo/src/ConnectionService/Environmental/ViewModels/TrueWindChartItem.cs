/*
 * Chart point for the true wind angle. UpdateAngle calls Refresh because the plain auto-properties
 * raise no notification, and MarkerRotation adds 90, so an angle of 30 gives 120.
 */
using ElleVo.Common.ViewModel;

namespace ElleVo.ConnectionService.Environmental.ViewModels
{
    public class TrueWindChartItem: BindableObject
    {
        public double DistanceValue { get; set; } = 1;

        public double AngleValue { get; set; }

        public double MarkerRotation { get { return AngleValue + 90; } }

        public void UpdateAngle(double angle)
        {
            AngleValue = angle;
            Refresh();
        }
    }
}
