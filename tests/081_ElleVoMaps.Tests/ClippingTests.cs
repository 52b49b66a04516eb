using System.Windows;
using Xunit;

namespace ElleVo.Maps.Tests
{
    /// <summary>
    /// Line entities clip each segment to the visible rectangle before drawing.
    /// </summary>
    public class ClippingTests
    {
        private static readonly Rect Window = new Rect(0, 0, 10, 10);

        [Theory]
        // Wholly inside: unchanged.
        [InlineData(2, 3, 7, 8, true, 2, 3, 7, 8)]
        // Crossing from left to right edge.
        [InlineData(-5, 5, 15, 5, true, 0, 5, 10, 5)]
        // One end inside, the other beyond the bottom (larger Y) edge: y = x, cut at (10, 10).
        [InlineData(5, 5, 20, 20, true, 5, 5, 10, 10)]
        // Diagonal through two edges: y = x + 5 enters at (0, 5) and leaves at (5, 10).
        [InlineData(-5, 0, 10, 15, true, 0, 5, 5, 10)]
        // Both ends left of the window.
        [InlineData(-5, -5, -1, 20, false, -5, -5, -1, 20)]
        // Ends in different outer zones, line passes by the corner: y = x + 13.
        [InlineData(-5, 8, 8, 21, false, -5, 8, 8, 21)]
        public void LineClip(double x0, double y0, double x1, double y1, bool visible,
                             double ex0, double ey0, double ex1, double ey1)
        {
            var p0 = new Point(x0, y0);
            var p1 = new Point(x1, y1);

            Assert.Equal(visible, CohenSutherland.LineClip(Window, ref p0, ref p1));
            Assert.Equal(ex0, p0.X, 9);
            Assert.Equal(ey0, p0.Y, 9);
            Assert.Equal(ex1, p1.X, 9);
            Assert.Equal(ey1, p1.Y, 9);
        }

        [Fact]
        public void LineClip_EmptyWindow_ShowsNothing()
        {
            var p0 = new Point(0, 0);
            var p1 = new Point(1, 1);

            Assert.False(CohenSutherland.LineClip(Rect.Empty, ref p0, ref p1));
        }
    }
}
