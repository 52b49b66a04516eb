using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    /// <summary>
    /// Route.GetForwardSegments needs an IProjectedCrs, whose IGeographic2DCrs signatures name
    /// Matrix3D (PresentationCore), so no CRS loads under Mono. The segments are built here as
    /// GetForwardSegments/GetReverseSegments build them: straight legs between grid nodes,
    /// stationed with SetStationData (factor +1 forward, -1 reverse).
    /// </summary>
    public class RouteTests
    {
        private static Projected2D P(double e, double n) => new Projected2D(e, n, LengthUnit.Metre);
        private static Length M(double metres) => Length.FromMetres(metres);

        // An L-shaped route: 300 m east, then 400 m north.
        private static IList<ISegment> Forward()
        {
            var segments = new List<ISegment> { new LineSegment(P(0, 0), P(300, 0)), new LineSegment(P(300, 0), P(300, 400)) };
            var station = M(0);
            foreach (var s in segments) station = s.SetStationData(station, 1.0);
            return segments;
        }

        [Fact]
        public void CutToLengthGivesTheRouteLengthAndThePointAtTheTargetStation()
        {
            var segments = Forward();
            var tracker = new RouteTracker(segments);

            Assert.Equal(700.0, tracker.RouteLength.Metres, 9);
            Assert.Equal(700.0, tracker.StationAtEndOfRoute.Metres, 9);
            Assert.True(tracker.IsForward);

            // 500 m along: past the 300 m first leg, 200 m up the second.
            var target = segments.StationToPointOnRoute(M(500));
            Assert.Equal(300.0, target.Easting.Metres, 6);
            Assert.Equal(200.0, target.Northing.Metres, 6);
            // An offline distance moves the point to the right of the leg: south of the eastward first leg.
            var offline = segments.StationToPointOnRoute(M(100), M(10));
            Assert.Equal(100.0, offline.Easting.Metres, 6);
            Assert.Equal(-10.0, offline.Northing.Metres, 6);
        }

        [Fact]
        public void ACurvedCornerAddsItsArcToTheRouteLength()
        {
            // As CreateSegments for nodes (0,0), PI (100,0) with a 50 m radius, (100,100): a 90 degree
            // left turn. By hand: PC (50,0), PT (100,50), centre (50,50), arc 50 * pi / 2.
            var pi = P(100, 0);
            var curve = new CircularCurve(pi, P(0, 0).ToPoint(LengthUnit.Metre) - pi.ToPoint(LengthUnit.Metre),
                                          P(100, 100).ToPoint(LengthUnit.Metre) - pi.ToPoint(LengthUnit.Metre), M(50));
            var segments = new List<ISegment>
            {
                new LineSegment(P(0, 0), curve.PC), new CircularCurveSegment(curve), new LineSegment(curve.PT, P(100, 100)),
            };
            var station = M(0);
            foreach (var s in segments) station = s.SetStationData(station, 1.0);
            var arc = 25.0 * Math.PI;

            Assert.False(curve.IsClockwise);
            Assert.Equal(50.0, curve.CP.Easting.Metres, 6);
            Assert.Equal(50.0, curve.CP.Northing.Metres, 6);
            Assert.Equal(100.0 + arc, new RouteTracker(segments).RouteLength.Metres, 6);
            // Half way round the arc: 45 degrees from PC about the centre.
            var mid = segments.StationToPointOnRoute(M(50 + arc / 2));
            Assert.Equal(50 + 50 * Math.Sqrt(0.5), mid.Easting.Metres, 6);
            Assert.Equal(50 - 50 * Math.Sqrt(0.5), mid.Northing.Metres, 6);
        }

        [Fact]
        public void ReverseStationingCountsDownFromTheEndOfTheRoute()
        {
            // As GetReverseSegments: last node first, stations from InitialStation + length down.
            var segments = new List<ISegment> { new LineSegment(P(300, 400), P(300, 0)), new LineSegment(P(300, 0), P(0, 0)) };
            var station = M(700);
            foreach (var s in segments) station = s.SetStationData(station, -1.0);
            Assert.Equal(0.0, station.Metres, 9);

            var target = segments.StationToPointOnRoute(M(500));

            Assert.Equal(300.0, target.Easting.Metres, 6);
            Assert.Equal(200.0, target.Northing.Metres, 6);
            Assert.False(new RouteTracker(segments).IsForward);
        }

        [Fact]
        public void StationsBeyondTheRouteAndEmptyRoutesAreRejected()
        {
            Assert.True(Forward().StationToPointOnRoute(M(701)).IsInvalid);
            Assert.True(new List<ISegment>().StationToPointOnRoute(M(1)).IsInvalid);
            Assert.Throws<ArgumentNullException>(() => new RouteTracker(new List<ISegment>()));
            Assert.Throws<ArgumentException>(() => new LineSegment(P(0, 0), P(1, 0)).SetStationData(Length.Invalid, 1.0));
        }
    }
}
