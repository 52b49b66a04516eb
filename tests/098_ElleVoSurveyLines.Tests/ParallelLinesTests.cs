using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.ViewModels;
using Xunit;

namespace ElleVo.SurveyLines.Tests
{
    // The survey line itself holds map graphics (PresentationCore) and its nodes go through the
    // working geodesy, neither of which Mono has; the parallel lines are worked out on the line's
    // projected segments, and that part is tested here.
    public class ParallelLinesTests
    {
        private static LineSegment Segment(double e1, double n1, double e2, double n2)
        {
            return new LineSegment(new Projected2D(e1, n1), new Projected2D(e2, n2));
        }

        private static void AssertAt(double easting, double northing, Projected2D position)
        {
            Assert.Equal(easting, position.Easting.Metres, 6);
            Assert.Equal(northing, position.Northing.Metres, 6);
        }

        [Fact]
        public void ParallelLine_KeepsTheBendsAtTheSpacing_RightForPositiveLeftForNegative()
        {
            // North 1000 m, then east 1000 m.
            var segments = new List<LineSegment> { Segment(0, 0, 0, 1000), Segment(0, 1000, 1000, 1000) };

            var right = ParallelLinesViewModel.CreateParallelPositions(segments, Length.FromMetres(30));
            Assert.Equal(new[] { 0, 1, 2 }, right.Select(i => i.Item2));
            AssertAt(30, 0, right[0].Item1);
            AssertAt(30, 970, right[1].Item1);
            AssertAt(1000, 970, right[2].Item1);

            var left = ParallelLinesViewModel.CreateParallelPositions(segments, Length.FromMetres(-30));
            Assert.Equal(3, left.Count);
            AssertAt(-30, 0, left[0].Item1);
            AssertAt(-30, 1030, left[1].Item1);
            AssertAt(1000, 1030, left[2].Item1);
        }

        [Fact]
        public void ParallelLine_JoinsSegmentsInLineOnce_AndATurnBackWithBothEnds()
        {
            var inLine = ParallelLinesViewModel.CreateParallelPositions(
                new List<LineSegment> { Segment(0, 0, 0, 500), Segment(0, 500, 0, 1000) }, Length.FromMetres(20));
            Assert.Equal(new[] { 0, 1, 2 }, inLine.Select(i => i.Item2));
            AssertAt(20, 500, inLine[1].Item1);

            // North, then straight back south: the two offset legs lie either side of the line.
            var turnBack = ParallelLinesViewModel.CreateParallelPositions(
                new List<LineSegment> { Segment(0, 0, 0, 1000), Segment(0, 1000, 0, 0) }, Length.FromMetres(20));
            Assert.Equal(new[] { 0, 1, 1, 2 }, turnBack.Select(i => i.Item2));
            AssertAt(20, 1000, turnBack[1].Item1);
            AssertAt(-20, 1000, turnBack[2].Item1);
        }

        [Fact]
        public void ParallelLine_OfALineWithoutSegments_IsEmpty()
        {
            Assert.Empty(ParallelLinesViewModel.CreateParallelPositions(new List<LineSegment>(), Length.FromMetres(30)));
        }
    }
}
