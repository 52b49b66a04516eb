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
    }
}
