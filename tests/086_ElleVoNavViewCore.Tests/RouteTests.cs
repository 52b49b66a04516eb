using System;
using System.Collections.Generic;
using System.Windows;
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

        private static IList<ISegment> Route(params Projected2D[] nodes)
        {
            var segments = new List<ISegment>();
            var station = M(0);
            for (var i = 1; i < nodes.Length; i++)
            {
                var segment = new LineSegment(nodes[i - 1], nodes[i]);
                station = segment.SetStationData(station, 1.0);
                segments.Add(segment);
            }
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

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DistanceFromStartInvertsGetStationWithAScaleFactor(bool isReferenceAtStart)
        {
            var ray = new RaySegment(P(0, 0), new Vector(1, 0), isReferenceAtStart);
            ray.SetStationData(M(100), 2.0);

            // 50 m from the reference at a factor of 2 is station 200, and back again.
            var station = ray.GetStation(M(50));

            Assert.Equal(200.0, station.Metres, 9);
            Assert.Equal(50.0, ray.GetDistanceFromStart(station).Metres, 9);
        }

        [Fact]
        public void LineSegmentDistanceFromStartUndoesGetStationWithAScaledStationing()
        {
            var segment = new LineSegment(P(0, 0), P(100, 0));
            segment.SetStationData(M(1000), 2.0);

            Assert.Equal(30.0, segment.GetDistanceFromStart(segment.GetStation(M(30))).Metres, 9);
        }

        [Fact]
        public void CircularCurveSegmentDistanceFromStartUndoesGetStationWithAScaledStationing()
        {
            // The 90 degree left turn of ACurvedCornerAddsItsArcToTheRouteLength.
            var pi = P(100, 0);
            var curve = new CircularCurve(pi, P(0, 0).ToPoint(LengthUnit.Metre) - pi.ToPoint(LengthUnit.Metre),
                                          P(100, 100).ToPoint(LengthUnit.Metre) - pi.ToPoint(LengthUnit.Metre), M(50));
            var segment = new CircularCurveSegment(curve);
            segment.SetStationData(M(1000), 2.0);

            Assert.Equal(30.0, segment.GetDistanceFromStart(segment.GetStation(M(30))).Metres, 9);
        }

        [Fact]
        public void ExtractingAWindowOnAScaledRayPlacesThePointsAtGridDistances()
        {
            // Run-out from (0,0) east, station 100 at the reference, factor 2: station 120 is
            // 10 m along and 140 is 20 m along.
            var ray = new RaySegment(P(0, 0), new Vector(1, 0), true);
            ray.SetStationData(M(100), 2.0);

            var piece = (LineSegment)new List<ISegment> { ray }.ExtractSections(M(120), M(140))[0];

            Assert.Equal(10.0, piece.Start.Easting.Metres, 6);
            Assert.Equal(20.0, piece.End.Easting.Metres, 6);
        }

        [Fact]
        public void ExtractingAWindowOnAScaledLinePlacesThePointsAtGridDistances()
        {
            // 100 m line stationed 0 to 200 at factor 2: stations 50 and 150 are 25 m and 75 m along.
            var line = new LineSegment(P(0, 0), P(100, 0));
            line.SetStationData(M(0), 2.0);

            var piece = (LineSegment)new List<ISegment> { line }.ExtractSections(M(50), M(150))[0];

            Assert.Equal(25.0, piece.Start.Easting.Metres, 6);
            Assert.Equal(75.0, piece.End.Easting.Metres, 6);
        }

        [Fact]
        public void AnOffsetPolylineHasAllItsNodesInTheRequestedUnit()
        {
            // L-shaped route offset 10 m to the right: (0,-10), corner (310,-10), end (310,400).
            var segments = new List<ISegment> { new LineSegment(P(0, 0), P(300, 0)), new LineSegment(P(300, 0), P(300, 400)) };

            var nodes = segments.CreateOffsetPolyline(M(10), LengthUnit.Foot);

            Assert.Equal(3, nodes.Count);
            Assert.Equal(310.0 / 0.3048, nodes[1].X, 6);
            Assert.Equal(-10.0 / 0.3048, nodes[1].Y, 6);
            Assert.Equal(310.0 / 0.3048, nodes[2].X, 6);
        }

        [Fact]
        public void APerpendicularLegCloserThanACornerIsChosen()
        {
            // U-turn: east, south, a 4 m step east, then north. (102,2) lies 2 m left of the
            // northward leg and 2.83 m from the first corner (100,0).
            var segments = Route(P(0, 0), P(100, 0), P(100, -100), P(104, -100), P(104, 50));

            var data = new RouteTracker(segments).ProjectToRoute(P(102, 2));

            Assert.Same(segments[3], data.Segment);
            Assert.Equal(-2.0, data.OffSegmentDistance.Metres, 6);
        }

        [Fact]
        public void OutsideACornerNearerThePreviousLegThatLegIsCurrent()
        {
            // East then south: (101,3) is 1 m past the end of the first leg and 3 m before the
            // start of the second, so the first leg is current and the second is next.
            var segments = Route(P(0, 0), P(100, 0), P(100, -100));
            var tracker = new RouteTracker(segments);

            var data = tracker.ProjectToRoute(P(101, 3));

            Assert.Equal(0, tracker.CurrentIndex);
            Assert.Same(segments[0], data.Segment);
            Assert.Same(segments[1], data.NextSegmentTrackingData.Segment);
        }

        [Fact]
        public void CalculateWithRadiusBeforeARadiusIsSetIsNotValid()
        {
            var leg = new LineSegment(P(0, 0), P(1000, 0));
            leg.SetStationData(M(0), 1.0);
            var overage = new Overage();

            overage.CalculateWithRadius(leg, 1.0);

            Assert.False(overage.IsValid);
        }
    }
}
