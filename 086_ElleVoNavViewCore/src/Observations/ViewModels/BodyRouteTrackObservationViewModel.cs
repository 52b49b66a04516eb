/*
 * Shows a BodyRouteTrackObservation in a property display, in two groups. "Route Track" holds the
 * along-track and along-segment distances, the horizontal and vertical cross-track distances and
 * the heading to steer. "Body Route Track" holds the body speeds, body heading, COG and route
 * bearing. Every property reads from the held observation each time it is queried, and Update
 * replaces that observation only with another of the same type.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Track Body to Route")]
    public class BodyRouteTrackObservationViewModel : ObservationViewModel
    {
        public BodyRouteTrackObservationViewModel(BodyRouteTrackObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Uses as, so if the held object is any other type this yields null and every property
        /// below throws NullReferenceException.
        /// </summary>
        private BodyRouteTrackObservation BodyRouteTrackObservation =>
            observation as BodyRouteTrackObservation;

        /// <summary>
        /// TrackedSegment has no Category attribute, so a grid that groups by category shows it
        /// outside both route groups, under its member name.
        /// </summary>
        public int TrackedSegment => BodyRouteTrackObservation.TrackedSegment;

        [Category("Route Track")]
        public Length AlongTrack => BodyRouteTrackObservation.AlongTrack;

        [Category("Route Track")]
        public Length AlongSegment => BodyRouteTrackObservation.AlongSegment;

        [Category("Route Track")]
        public Length HorizCrossTrack => BodyRouteTrackObservation.HorizCrossTrack;

        [Category("Route Track")]
        public Length VertCrossTrack => BodyRouteTrackObservation.VertCrossTrack;

        [Category("Route Track")]
        public Angle HeadingToSteer => BodyRouteTrackObservation.HeadingToSteer;

        [Category("Body Route Track")]
        public Speed BodySpeed => BodyRouteTrackObservation.BodySpeed;
        
        [Category("Body Route Track")]
        public Speed BodyCrossTrackSpeed => BodyRouteTrackObservation.BodyCrossTrackSpeed;
        
        [Category("Body Route Track")]
        public Speed BodyAlongTrackSpeed => BodyRouteTrackObservation.BodyAlongTrackSpeed;
        
        [Category("Body Route Track")]
        public Speed BodyVerticalSpeed => BodyRouteTrackObservation.BodyVerticalSpeed;
        
        [Category("Body Route Track")]
        public Angle BodyHeading => BodyRouteTrackObservation.BodyHeading;
        
        [Category("Body Route Track")]
        public Angle BodyCOG => BodyRouteTrackObservation.BodyCOG;
        
        [Category("Body Route Track")]
        public Angle RouteBearing => BodyRouteTrackObservation.RouteBearing;

        /// <summary>
        /// A null or non-matching observation is dropped, and the last BodyRouteTrackObservation
        /// stays in place.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is BodyRouteTrackObservation route)
            {
                this.Observation = route;
            }
        }
    }
}
