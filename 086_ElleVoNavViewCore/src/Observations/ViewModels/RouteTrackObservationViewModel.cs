/*
 * Shows a RouteTrackObservation: the tracked segment index plus the along-track and along-segment
 * distances, the horizontal and vertical cross-track distances and the heading to steer. It
 * carries the same route-track members as BodyRouteTrackObservationViewModel but none of the body
 * values.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Track Point to Route")]
    public class RouteTrackObservationViewModel : ObservationViewModel
    {
        public RouteTrackObservationViewModel(RouteTrackObservation observation)
            : base(observation)
        {
        }

        private RouteTrackObservation RouteTrackObservation =>
            observation as RouteTrackObservation;
        
        /// <summary>
        /// TrackedSegment has no Category attribute, so in a grid that groups by category it sits
        /// apart from the "Route Track" group.
        /// </summary>
        public int TrackedSegment => RouteTrackObservation.TrackedSegment;

        [Category("Route Track")]
        public Length AlongTrack => RouteTrackObservation.AlongTrack;

        [Category("Route Track")]
        public Length AlongSegment => RouteTrackObservation.AlongSegment;

        [Category("Route Track")]
        public Length HorizCrossTrack => RouteTrackObservation.HorizCrossTrack;

        [Category("Route Track")]
        public Length VertCrossTrack => RouteTrackObservation.VertCrossTrack;

        [Category("Route Track")]
        public Angle HeadingToSteer => RouteTrackObservation.HeadingToSteer;

        /// <summary>
        /// Only a RouteTrackObservation replaces the held one.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is RouteTrackObservation route)
            {
                this.Observation = route;
            }
        }
    }
}
