using System.Windows;
using ElleVo.Common.Cad;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class PolylineTests
    {
        [Theory]
        // Arcs from (0,0) to (2,0), radius 1.25 unless noted: a positive bulge turns
        // counter-clockwise, so it bulges below the chord; above 1 it sweeps more than a half
        // circle.
        [InlineData(0.5, false, 0, -0.5, 2, 0)]
        [InlineData(2.0, false, -0.25, -2, 2.25, 0)]
        [InlineData(-0.5, false, 0, 0, 2, 0.5)]
        [InlineData(-2.0, false, -0.25, 0, 2.25, 2)]
        // A flat arc of radius 5.05: its top is the circle's north point.
        [InlineData(-0.1, false, 0, 0, 2, 0.1)]
        // With the Y axis inverted the same radius turns the other way.
        [InlineData(0.5, true, 0, 0, 2, 0.5)]
        public void ArcBoundsCoverTheWholeArc(double bulge, bool isYAxisInverted, double left, double top, double right, double bottom)
        {
            var start = new PolylineNode(0, 0, bulge);
            var end = new PolylineNode(2, 0);
            var startR = new PolylineNodeR { X = 0, Y = 0, Bulge = bulge, Radius = PolylineHelpers.RadiusFromBulge(start, end) };

            var bounds = startR.GetCurveBounds(new PolylineNodeR { X = 2, Y = 0 }, isYAxisInverted);

            Assert.Equal(left, bounds.Left, 9);
            Assert.Equal(top, bounds.Top, 9);
            Assert.Equal(right, bounds.Right, 9);
            Assert.Equal(bottom, bounds.Bottom, 9);
        }
    }
}
