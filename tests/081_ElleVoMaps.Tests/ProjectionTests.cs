using System.Windows;
using Xunit;

namespace ElleVo.Maps.Tests
{
    /// <summary>
    /// The map keeps world (grid) coordinates with Y pointing up, map coordinates with Y negated
    /// (down, as on screen), and view coordinates measured from the window's bottom-left corner.
    /// The viewport here is the grid window E 1000..1400, N 5000..5200, i.e. the map rectangle
    /// X 1000..1400, Y -5200..-5000.
    /// </summary>
    public class ProjectionTests
    {
        private static Projection CreateProjection() =>
            new Projection { WindowRect = new Rect(1000, -5200, 400, 200) };

        [Theory]
        // Bottom-left corner of the window (E 1000, N 5000) is the view origin.
        [InlineData(1000, 5000, 0, 0)]
        // Top-right corner (E 1400, N 5200): 400 right, 200 up (negative Y on the y-down view).
        [InlineData(1400, 5200, 400, -200)]
        // An inside point: 100 east and 150 north of the bottom-left corner.
        [InlineData(1100, 5150, 100, -150)]
        // A point outside the window still maps linearly: 50 west, 20 south.
        [InlineData(950, 4980, -50, 20)]
        public void WorldToView_OnKnownViewport_AndBack(double easting, double northing, double viewX, double viewY)
        {
            var projection = CreateProjection();

            var view = projection.WorldToView(new Point(easting, northing));
            Assert.Equal(viewX, view.X, 9);
            Assert.Equal(viewY, view.Y, 9);

            // The map-coordinate path gives the same view point.
            var viaMap = projection.MapToView(Projection.RealToMap(new Point(easting, northing)));
            Assert.Equal(view, viaMap);

            var world = projection.ViewToWorld(view);
            Assert.Equal(easting, world.X, 9);
            Assert.Equal(northing, world.Y, 9);
        }

        [Theory]
        // Leading digit rounded down / to nearest / up, at its own power of ten.
        [InlineData(7340, 7000, 7000, 8000)]
        [InlineData(0.0267, 0.02, 0.03, 0.03)]
        // Negative values mirror: floor goes away from zero, ceiling towards it.
        [InlineData(-7340, -8000, -7000, -7000)]
        [InlineData(0, 0, 0, 0)]
        public void NiceNumbers_RoundOnTheLeadingDigit(double value, double floor, double round, double ceiling)
        {
            Assert.Equal(floor, Projection.NiceFloor(value), 9);
            Assert.Equal(round, Projection.NiceRound(value), 9);
            Assert.Equal(ceiling, Projection.NiceCeiling(value), 9);
        }
    }
}
