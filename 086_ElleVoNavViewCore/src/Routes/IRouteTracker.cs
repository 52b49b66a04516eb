/*
 * Tracks positions against a route built from segments: projects a projected point onto the whole
 * route or onto one segment, converts a station to distance from start or to end, and maps a
 * station plus offline distance back to a projected or geographic point. Start and end stations
 * come in plain, true and scaled forms, and IsForward gives the route's direction.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRouteTracker
    {
        IList<ISegment> Segments { get; }
        Length RouteLength { get; }

        Length StationAtStartOfRoute { get; }
        Length StationAtEndOfRoute { get; }
        Length StationAtStartOfRouteTrue { get; }
        Length StationAtEndOfRouteTrue { get; }

        Length StationAtStartOfRouteScaled { get; }
        Length StationAtEndOfRouteScaled { get; }

        bool IsForward { get; }
        SegmentTrackingData ProjectToRoute(Projected2D testPosition);
        SegmentTrackingData ProjectToSegment(Projected2D testPosition, ISegment segment);
        Length GetRouteDistanceToEnd(Length station);
        Length GetRouteDistanceFromStart(Length station);
        
        Projected2D StationToPointOnRoute(Length station, Length offline);
        Geographic2D StationToPointOnRouteTrue(Length trueStation, Length offline, LinePath linePath);
    }
}
