/*
 * Builds the station rows for a route A–B–C with a 100 m curve at B and checks the row names.
 * Named points come from the nodes and the segment labels, and the rows between them carry no
 * name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using ElleVo.SurveyLines.ViewModels;
using Xunit;

namespace ElleVo.SurveyLines.Tests
{
    public class StationDetailViewModelTests
    {
        [Fact]
        public void StationRows_OfALineWithACurve_NameTheNodesAndTheCurveEnds()
        {
            // North 1000 m to B, which holds a 100 m radius, then east 1000 m to C.
            var nodes = new List<Node>
            {
                new Node { Name = "A" },
                new Node { Name = "B", Radius = Length.FromMetres(100) },
                new Node { Name = "C" },
            };
            // The corner is at (0, 1000); the two vectors point back toward A and on toward C.
            var curve = new CircularCurve(new Projected2D(0, 1000), new Vector(0, -1000), new Vector(1000, 0), Length.FromMetres(100));
            var segments = new List<ISegment>
            {
                new LineSegment(new Projected2D(0, 0), curve.PC).WithLabel("A", "PC-B"),
                new CircularCurveSegment(curve).WithLabel("PC-B", "B", "PT-B"),
                new LineSegment(curve.PT, new Projected2D(1000, 1000)).WithLabel("PT-B", "C"),
            };

            var rows = StationDetailViewModel.CreateRouteStationViewModels(nodes, segments).ToList();

            // Seven rows: the four named points A, PC-B, PT-B and C, with an unnamed row between
            // each pair.
            Assert.Equal(new[] { "A", null, "PC-B", null, "PT-B", null, "C" }, rows.Select(i => i.Name));
            // Row 3 lies between PC-B and PT-B, on the curve, and has no grid bearing but still
            // has a grid distance.
            Assert.Null(rows[3].GridBearing);
            Assert.True(rows[3].HasGridDistance);
        }
    }
}
