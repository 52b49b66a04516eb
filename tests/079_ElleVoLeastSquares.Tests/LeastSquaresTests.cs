using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.LeastSquares.Models;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ElleVo.LeastSquares.Tests
{
    public class LeastSquaresTests
    {
        private sealed class Place : IUniqueLocation
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Name => "place";
            public string Description => string.Empty;
            public Geographic2D Geographic2D => null;
            public Projected2D Projected2D => null;
            public Length Elevation => Length.Empty;
        }

        private sealed class NoProgress : IProgress<string>
        {
            public void Report(string value) { }
        }

        private static Length M(double metres) => Length.FromMetres(metres);

        private static RovingStation Known(string name, double x, double y, double z)
            => new RovingStation(name, new Place(), M(x), M(y), M(z), null, null, null, false, false, false);

        // The point P = (1000, 2000, -50). Each known station is offset from P by a Pythagorean
        // triple, so its slant range to P is exact by hand:
        // A = P + (3, 4, 12): sqrt(9 + 16 + 144) = 13
        // B = P + (-12, 0, 5): sqrt(144 + 25) = 13
        // C = P + (0, -20, 21): sqrt(400 + 441) = 29
        [Fact]
        public async Task ThreeRangesToKnownStationsConvergeToThePointTheyWereComputedFrom()
        {
            var calculation = new LSQCalculation(0.05, 0.2);
            // Starts 2.5 m east and 1.5 m south of P; its height is held at P's.
            var unknown = new CalcStation("P", new Place(), M(1002.5), M(1998.5), M(-50), null, null, null, true, true, false);
            calculation.AddStation(unknown);

            var a = Known("A", 1003, 2004, -38);
            a.AddRangeToStation(unknown, M(13), M(0.01));
            var b = Known("B", 988, 2000, -45);
            b.AddRangeToStation(unknown, M(13), M(0.01));
            var c = Known("C", 1000, 1980, -29);
            c.AddRangeToStation(unknown, M(29), M(0.01));
            calculation.AddStation(a);
            calculation.AddStation(b);
            calculation.AddStation(c);

            var status = await calculation.Solve(new NoProgress(), CancellationToken.None, 10);

            Assert.True(status);
            Assert.Equal(1, calculation.Redundancy);
            Assert.Equal(1000.0, unknown.X.Metres, 4);
            Assert.Equal(2000.0, unknown.Y.Metres, 4);
            Assert.Equal(-50.0, unknown.Z.Metres, 9);
            Assert.InRange(calculation.QuadraditFormResiduals, 0.0, 1e-6);
        }

        // W = |calculated - observed| / sigma. At 5 % significance an observation is flagged when
        // the standard normal density at W is at most 0.025, i.e. W >= sqrt(-2 ln(0.025 sqrt(2 pi)))
        // = 2.354 (hand computation).
        [Theory]
        [InlineData(5.03, true)]   // W = 3
        [InlineData(4.98, false)]  // W = 2
        [InlineData(5.0, false)]   // W = 0
        public async Task RangeIsFlaggedForRejectionByItsStandardizedResidual(double observedRange, bool flagged)
        {
            // 3-4-0 triple: the calculated range is 5 m.
            var from = Known("F", 0, 0, 0);
            var to = Known("T", 3, 4, 0);
            var range = new RangeObs(from, to, M(observedRange), M(0.01), M(0.01), false);
            await range.Update(new NoProgress(), CancellationToken.None);

            await range.UpdateStats(0.05, 0.0001, CalculationMethods.NonCentralityParameter(0.05, 0.2));

            Assert.Equal(Math.Abs(observedRange - 5.0) / 0.01, range.W, 6);
            Assert.Equal(flagged, range.FlaggedForRejection);
        }

        // Exact ranges from A, B and C fix P's X and Y; a first range from D is set unused. The
        // redundancy numbers of the used ranges must add up to 3 - 2 = 1.
        [Fact]
        public async Task UnusedPrimaryObservationTakesNoRowOfTheResidualCovariance()
        {
            var calculation = new LSQCalculation(0.05, 0.2);
            var unknown = new CalcStation("P", new Place(), M(1002.5), M(1998.5), M(-50), null, null, null, true, true, false);
            calculation.AddStation(unknown);
            var unused = new RangeObs(Known("D", 1004, 1997, -50), unknown, M(5), M(0.01), M(0.01), false) { Used = false };
            var used = new[]
            {
                new RangeObs(Known("A", 1003, 2004, -38), unknown, M(13), M(0.01), M(0.01), false),
                new RangeObs(Known("B", 988, 2000, -45), unknown, M(13), M(0.01), M(0.01), false),
                new RangeObs(Known("C", 1000, 1980, -29), unknown, M(29), M(0.01), M(0.01), false)
            };
            calculation.AddObservation(unused);
            foreach (var obs in used)
                calculation.AddObservation(obs);

            await calculation.Solve(new NoProgress(), CancellationToken.None, 10);

            Assert.Equal(1.0, used.Sum(o => o.RedundancyNumber), 6);
        }

        // MDB = sigma sqrt(lambda0 / r): 0.01 m sqrt(16 / 0.25) = 0.08 m.
        [Fact]
        public async Task MinimalDetectableBiasIsSigmaTimesRootOfNonCentralityOverRedundancy()
        {
            var range = new RangeObs(Known("F", 0, 0, 0), Known("T", 3, 4, 0), M(5), M(0.01), M(0.01), false);

            await range.UpdateStats(0.05, 0.000025, 16);

            Assert.Equal(0.08, range.MDB, 9);
        }
    }
}
