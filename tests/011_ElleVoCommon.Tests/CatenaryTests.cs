using System;
using System.Linq;
using ElleVo.Common.Catenary;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class CatenaryTests
    {
        [Fact]
        public void MooringProfileRisesFromTouchdownToTheFairleadHeight()
        {
            // 100 m water, fairlead 10 m above it, 50 tf at the fairlead, 0.1 tf/m in water:
            // H = T - w·h = 50 - 0.1·110 = 39 tf.
            var catenary = new MooringCatenary(Length.FromMetres(10), Length.FromMetres(100),
                Force.FromMetricTonForce(50), Force.FromMetricTonForce(0.1), Length.FromMetres(1));

            Assert.Equal(39.0, catenary.HorizontalTensionAtFairlead.TonsForce, 9);
            Assert.Equal(0.0, catenary.Profile[0].Y);
            Assert.All(catenary.Profile, p => Assert.InRange(p.Y, 0.0, 110.0));
            Assert.True(catenary.Profile.Zip(catenary.Profile.Skip(1), (a, b) => b.Y > a.Y).All(up => up));
            Assert.InRange(catenary.Profile.Last().Y, 108.0, 110.0);
        }

        [Theory]
        [InlineData(10.0)]
        // A station longer than the whole span still gives touchdown and fairlead.
        [InlineData(10000.0)]
        public void StateRunsFromTheSeabedToTheFairlead(double station)
        {
            var catenary = new CatenaryWithoutElasticity(Length.FromMetres(10), Length.FromMetres(100),
                Force.FromNewton(200000), Force.FromNewton(1000));

            var state = catenary.GetState(Length.FromMetres(station));

            Assert.Equal(-100.0, state.First().Height.Metres, 6);
            Assert.Equal(10.0, state.Last().Height.Metres, 6);
            Assert.Equal(catenary.HorizontalDistanceFromFairleadToTouchdown.Metres, state.Last().X.Metres, 6);
            Assert.Equal(catenary.TensionAtFairlead.Newtons, state.Last().Tension.Newtons, 3);
        }

        [Fact]
        public void CurveReachesTheFarEnd()
        {
            // 100 m in steps of 100/33: summing the step ran past 100 and lost the end point.
            var catenary = GeometricCatenary.Create(0, 20, 100, 120, 1, 3);

            Assert.Equal(34, catenary.RelativePoints.Count);
            Assert.Equal(100.0, catenary.RelativePoints.Last().X, 9);
            Assert.Equal(20.0, catenary.RelativePoints.Last().Y, 6);
        }

        [Fact]
        public void LevelSpanHangsWithItsVertexMidway()
        {
            // 120 m of line between two points 100 m apart at the same height.
            var catenary = GeometricCatenary.Create(10, 10, 100, 120, 1, 5);

            Assert.Equal(50.0, catenary.StationAtMinimum, 6);
            Assert.Equal(10.0, catenary.RelativePoints.First().Y, 6);
            Assert.Equal(10.0, catenary.RelativePoints.Last().Y, 6);
            // Curve length 2·(H/w)·sinh(w·d/(2H)) is the line length.
            var c = catenary.TensionHorizontal / catenary.WeightPerUnitLength;
            Assert.Equal(120.0, 2 * c * Math.Sinh(50 / c), 6);
        }
    }
}
