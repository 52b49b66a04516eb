/*
 * Holds the result of tracking a point against a route segment: the segment tracking data,
 * along-line and cross-track speeds, point-to-point tracking to the segment's start and end and
 * over the segment itself, plus the segment and the time.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Routes;
using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Calculations
{
    public class PointToRouteTracking
    {
        public TimeSpan SystemTime { get; set; }

        public SegmentTrackingData SegmentTrackingData { get; set; }
        
        public Speed AlongLineVelocity { get; set; }
        public Speed CrossTrackVelocity { get; set; }
        public PointToPointTracking ToStartOfSegment { get; set; }
        public PointToPointTracking ToEndOfSegment { get; set; }
        public PointToPointTracking SegmentDetails { get; set; }

        public ISegment Segment { get; set; }
    }
}
