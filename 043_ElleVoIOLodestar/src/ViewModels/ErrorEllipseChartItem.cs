using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// The position's error ellipse drawn on the polar plot: the azimuth of its major axis in
    /// decimal degrees and both semi-axes in metres.
    /// </summary>
    public class ErrorEllipseChartItem : BindableObject
    {
        public double Angle { get; private set; }

        public double SemiMajor { get; private set; }

        public double SemiMinor { get; private set; }

        public void UpdateAngle(Angle azimuth, Length semiMajor, Length semiMinor)
        {
            Angle = azimuth.DecimalDegrees;
            SemiMajor = semiMajor.Metres;
            SemiMinor = semiMinor.Metres;
            Refresh();
        }
    }
}
