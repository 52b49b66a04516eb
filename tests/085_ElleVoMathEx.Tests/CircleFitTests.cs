/*
 * Checks two circle fits against twelve exact points on one known circle: the direct HyperFit, and
 * the iterative LevenbergMarquardFit started from a nearby guess. Both tests read the same static
 * point array through a Data wrapper, and each compares centre and radius to six decimal places.
 */
using System;
using System.Linq;
using ElleVo.MathEx.Geometry;
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class CircleFitTests
    {
        // Twelve points, 30 degrees apart, on the circle with centre (3, -2) and radius 5.
        private static readonly double[][] Points = Enumerable.Range(0, 12)
            .Select(k => k * Math.PI / 6)
            .Select(t => new[] { 3 + 5 * Math.Cos(t), -2 + 5 * Math.Sin(t) })
            .ToArray();

        /// <summary>
        /// Built anew on each access; the two lambdas take x and y out of each two-element point.
        /// </summary>
        private static CircleFitAlgo.Data<double[]> Data => new CircleFitAlgo.Data<double[]>(Points, p => p[0], p => p[1]);

        [Fact]
        public void HyperFit_PointsOnCircle_GivesCentreAndRadius()
        {
            var fit = CircleFitAlgo.HyperFit(Data);

            Assert.Equal(3.0, fit.Circle.CenterX, 6);
            Assert.Equal(-2.0, fit.Circle.CenterY, 6);
            Assert.Equal(5.0, fit.Circle.Radius, 6);
        }

        [Fact]
        public void LevenbergMarquardtFit_FromRoughGuess_ConvergesOnCircle()
        {
            // The start circle (2, -1, 4) is off by one in each centre coordinate and in the
            // radius, so the iteration has to move to (3, -2, 5).
            var fit = CircleFitAlgo.LevenbergMarquardFit(Data, new Circle(2, -1, 4));

            Assert.NotNull(fit);
            Assert.Equal(3.0, fit.Circle.CenterX, 6);
            Assert.Equal(-2.0, fit.Circle.CenterY, 6);
            Assert.Equal(5.0, fit.Circle.Radius, 6);
        }
    }
}
