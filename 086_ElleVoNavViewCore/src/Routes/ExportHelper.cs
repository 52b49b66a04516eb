using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// Turns a track into the nodes handed to route exporters.
    /// </summary>
    public static class ExportHelper
    {
        /// <summary>
        /// One node for each track point whose station along the route lies between startStation
        /// and endStation (either way round), with its position and station; the track order is kept.
        /// </summary>
        public static List<ExportNode> GenerateExportNodes(IEnumerable<Projected2D> track, IList<ISegment> routeSegments, Length startStation, Length endStation)
        {
            var result = new List<ExportNode>();
            if (track == null || routeSegments == null || routeSegments.Count == 0)
            {
                return result;
            }

            var low = startStation < endStation ? startStation : endStation;
            var high = startStation < endStation ? endStation : startStation;
            var tracker = new RouteTracker(routeSegments);

            foreach (var point in track)
            {
                var tracking = tracker.ProjectToRoute(point);
                if (tracking == null || tracking.Station.IsInvalid || tracking.Station < low || tracking.Station > high)
                {
                    continue;
                }

                result.Add(new ExportNode
                {
                    Geographic2D = point.ToGeographic2D(),
                    Station = tracking.Station
                });
            }

            return result;
        }

        /// <summary>
        /// The nodes of a route export: the route's segments (forward, or reversed), with curves
        /// cut into chords whose middle ordinate is at most midOrdinate (left whole when
        /// keepCurves is set) and every point moved back by the layback; the chord ends whose
        /// station lies between startKp and endKp (measured on the reference route when one is
        /// given), then a run-in point before the first and a run-out point after the last along
        /// the first and last chords. Nodes are named WP001, WP002, ... in export order.
        /// </summary>
        public static List<ExportNode> GenerateExportNodes(Route route, Route referenceRoute, bool reverse, Length startKp, Length endKp,
            Length layback, Length midOrdinate, Length runIn, Length runOut, bool keepCurves)
        {
            var result = new List<ExportNode>();
            if (route == null)
            {
                return result;
            }

            var crs = Geodetics.Geodesy.Instance.Working;
            var segments = reverse ? route.GetReverseSegments(crs) : route.GetForwardSegments(crs);
            if (segments == null || segments.Count == 0)
            {
                return result;
            }

            segments = segments.FlattenCurves(keepCurves ? Length.Empty : midOrdinate, layback);
            var tracker = referenceRoute == null ? null : new RouteTracker(reverse ? referenceRoute.GetReverseSegments(crs) : referenceRoute.GetForwardSegments(crs));
            var low = startKp < endKp ? startKp : endKp;
            var high = startKp < endKp ? endKp : startKp;

            var points = new List<Projected2D>();
            for (var i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];
                if (i == 0)
                {
                    Keep(segment.GetLaybackTargetPosition(Length.Empty, Length.Empty), segment.StationAtStart);
                }
                Keep(segment.GetLaybackTargetPosition(segment.SegmentLength, Length.Empty), segment.StationAtEnd);
            }

            void Keep(Projected2D point, Length station)
            {
                if (tracker != null)
                {
                    station = tracker.ProjectToRoute(point)?.Station ?? Length.Invalid;
                }
                if (station.IsValid && station >= low && station <= high)
                {
                    points.Add(point);
                }
            }

            if (points.Count > 1 && runIn.IsValid && runIn > Length.Empty)
            {
                var first = new LineSegment(points[1], points[0]);
                points.Insert(0, first.CreatePointOnLine(first.SegmentLength + runIn, Length.Empty));
            }
            if (points.Count > 1 && runOut.IsValid && runOut > Length.Empty)
            {
                var last = new LineSegment(points[points.Count - 2], points[points.Count - 1]);
                points.Add(last.CreatePointOnLine(last.SegmentLength + runOut, Length.Empty));
            }

            for (var i = 0; i < points.Count; i++)
            {
                result.Add(new ExportNode { Name = $"WP{i + 1:000}", Geographic2D = points[i].ToGeographic2D() });
            }
            return result;
        }
    }
}
