/*
 * Top of the point-to-route tracking display: it groups route, segment, geodesic and scaled detail
 * texts and forwards one PointToRouteTracking to all four. Each child is fed only when both the
 * tracking result and its SegmentTrackingData exist; otherwise the whole group is invalidated.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Guidance.Calculations;

namespace ElleVo.Guidance.Models
{
    public class TrackingDataText : TextItem
    {
        private readonly RouteTrackingDetailsText routeTrackingDetailsText;
        private readonly SegmentTrackingDetailsText segmentTrackingDetailsText;
        private readonly GeodesicRouteTrackingDetailsText geodesicRouteTrackingDetailsText;
        private readonly ScaledRouteTrackingDetailsText scaledRouteTrackingDetailsText;

        public TrackingDataText(Common.Interfaces.IUniqueName item)
            : base(item)
        {
            this.routeTrackingDetailsText = new RouteTrackingDetailsText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Velocity Relative to Route", "Route"));
            this.segmentTrackingDetailsText = new SegmentTrackingDetailsText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Segment", "Segment"));
            AddItem(this.routeTrackingDetailsText);
            AddItem(this.segmentTrackingDetailsText);
            this.geodesicRouteTrackingDetailsText = new GeodesicRouteTrackingDetailsText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "GeodesicDetails", "Geodesic"));
            AddItem(this.geodesicRouteTrackingDetailsText);
            this.scaledRouteTrackingDetailsText = new ScaledRouteTrackingDetailsText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "ScaledDetails", "Scaled"));
            AddItem(this.scaledRouteTrackingDetailsText);
        }

        /// <summary>
        /// Only the route details child is exposed as a property; the segment, geodesic and scaled
        /// children are not.
        /// </summary>
        public RouteTrackingDetailsText RouteTrackingDetailsText => this.routeTrackingDetailsText;

        public void UpdateData(TimeSpan systemTime, PointToRouteTracking pointToRoute)
        {
            // The null-conditional read stops a null pointToRoute from throwing before the check
            // below.
            var trackData = pointToRoute?.SegmentTrackingData;
            // This guard covers SegmentTrackingDetailsText, which reads SegmentTrackingData
            // without its own null check. The route, geodesic and scaled texts are also
            // invalidated when segment data is missing.
            if (pointToRoute != null && trackData != null)
            {
                this.routeTrackingDetailsText.UpdateData(systemTime, pointToRoute);
                this.segmentTrackingDetailsText.UpdateData(systemTime, pointToRoute);
                this.geodesicRouteTrackingDetailsText.UpdateData(systemTime, pointToRoute);
                this.scaledRouteTrackingDetailsText.UpdateData(systemTime, pointToRoute);
            }
            else
            {
                this.InvalidateSelfAndChildren();
            }
        }
    }
}
