using System;
using System.Linq;
using ElleVo.MathEx.Geometry;
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class CatenarySolverTests
    {
        [Fact]
        public void Solve_PointsOnCatenary_GivesItsParameters()
        {
            // The catenary y = y0 + a (cosh((x - x0) / a) - 1) with a = 50, x0 = 2, y0 = -3,
            // sampled from x = -3 to 7. Over |x - x0| <= 5 the series terms past the fourth power
            // add less than 1e-7, so the fit must return the catenary's own parameters.
            const double a = 50, x0 = 2, y0 = -3;
            var x = Enumerable.Range(0, 11).Select(i => -3.0 + i).ToArray();
            var y = x.Select(v => y0 + a * (Math.Cosh((v - x0) / a) - 1)).ToArray();

            var c = CatenarySolver.Solve(x, y, startA: 30, startX0: 0, startY0: 0);

            Assert.Equal(a, c.A, 2);
            Assert.Equal(x0, c.X0, 4);
            Assert.Equal(y0, c.Y0, 5);
            // At the lowest point the catenary is y0; 5 m away it is a (cosh(0.1) - 1) higher.
            Assert.Equal(-3 + 50 * (Math.Cosh(0.1) - 1), c.Y(7), 6);
        }

        [Theory]
        [InlineData(new double[] { 0, 1 }, new double[] { 0, 1 })]
        [InlineData(new double[] { 0, 1, 2 }, new double[] { 0, 1 })]
        public void Solve_TooFewOrUnmatchedPoints_IsRejected(double[] x, double[] y)
        {
            Assert.Throws<ArgumentException>(() => CatenarySolver.Solve(x, y));
        }
    }
}
