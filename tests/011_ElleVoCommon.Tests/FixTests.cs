/*
 * Checks XYFix's error ellipse for two points on the line y = x: both variances and the covariance
 * are 2, so the ellipse is flat along the line at 45°.
 */
using System;
using System.Windows;
using ElleVo.Common.Fixes;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class FixTests
    {
        [Fact]
        public void PointsOnALineGiveAFlatErrorEllipseAlongIt()
        {
            var fix = new XYFix<Point>(p => p.X, p => p.Y);
            fix.Add(new Point(0, 0));
            fix.Add(new Point(2, 2));

            fix.CalculateErrorEllipse(out var x, out var y, out var semiMajor, out var semiMinor, out var azimuth);

            // Sample variances 2 and covariance 2: correlation 1, so all spread lies along the line.
            Assert.Equal(2.0, fix.Covariance(), 12);
            // The covariance matrix [[2,2],[2,2]] has eigenvalues 4 and 0, and semiMajor 2 is √4.
            Assert.Equal(2.0, semiMajor, 9);
            Assert.Equal(0.0, semiMinor, 6);
            Assert.Equal(45.0, azimuth, 6);
        }
    }
}
