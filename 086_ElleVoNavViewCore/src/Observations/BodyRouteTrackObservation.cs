/*
 * Carries one time-stamped set of route tracking values for a body: the tracked segment index,
 * along-track and cross-track distances, a steering angle, and the body's speeds, heading and
 * bearing values. All values arrive through the single constructor, which passes the time to the
 * Observation base and stores each argument in a settable property. The class performs no
 * calculation of its own. Its display name comes from the localized Strings table, and
 * GetViewModel hands the whole instance to BodyRouteTrackObservationViewModel for presentation.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace ElleVo.NavViewCore.Observations
{
    [DataContract]
    [DisplayName("Body Route Track")]
    public class BodyRouteTrackObservation : Observation
    {
        /// <summary>
        /// Every argument is required and no overload leaves fields unset, so callers must supply
        /// all thirteen values alongside the system time.
        /// </summary>
        public BodyRouteTrackObservation(TimeSpan systemTime, int trackedSegment, Length alongTrack, Length alongSegment, Length horizCrossTrack, Length vertCrossTrack, Angle headingToSteer,
            Speed bodySpeed, Speed bodyCrossTrackSpeed, Speed bodyAlongTrackSpeed, Speed bodyVerticalSpeed, Angle bodyHeading, Angle bodyCOG, Angle routeBearing)
            : base(systemTime)
        {
            TrackedSegment = trackedSegment;
            // Each unit value goes through its type's constructor before being stored, while
            // TrackedSegment, an int, is stored exactly as given.
            AlongTrack = new Length(alongTrack);
            AlongSegment = new Length(alongSegment);
            HorizCrossTrack = new Length(horizCrossTrack);
            VertCrossTrack = new Length(vertCrossTrack);
            HeadingToSteer = new Angle(headingToSteer);
            BodySpeed = new Speed(bodySpeed);
            BodyCrossTrackSpeed = new Speed(bodyCrossTrackSpeed);
            BodyAlongTrackSpeed = new Speed(bodyAlongTrackSpeed);
            BodyVerticalSpeed = new Speed(bodyVerticalSpeed);
            BodyHeading = new Angle(bodyHeading);
            BodyCOG = new Angle(bodyCOG);
            RouteBearing = new Angle(routeBearing);
        }

        #region DisplayInfo

        public override string DisplayName
        {
            get { return Strings.BodyRouteTrack; }
        }

        /// <summary>
        /// Plain int with no range check, so negative or out-of-range segment indices pass through
        /// unchanged.
        /// </summary>
        public int TrackedSegment { get; set; }

        /// <summary>
        /// Along Track Error (+/-) beyond end of route
        /// </summary>
        public Length AlongTrack { get; set; }

        /// <summary>
        /// Along Track Distance: position relative to start of segment
        /// </summary>
        public Length AlongSegment { get; set; }

        /// <summary>
        /// Cross Track Error: horizontal displacement from track
        /// </summary>
        public Length HorizCrossTrack { get; set; }

        /// <summary>
        /// Vertical Cross Track Error: vertical displacement from track
        /// </summary>
        public Length VertCrossTrack { get; set; }

        /// <summary>
        /// Heading For Track Intercept: relative direction to steer
        /// </summary>
        public Angle HeadingToSteer { get; set; }

        /// <summary>
        /// The class does not relate these speed components to BodySpeed or to each other, so
        /// nothing keeps them consistent.
        /// </summary>
        public Speed BodySpeed { get; set; }

        public Speed BodyCrossTrackSpeed { get; set; }

        public Speed BodyAlongTrackSpeed { get; set; }

        public Speed BodyVerticalSpeed { get; set; }

        public Angle BodyHeading { get; set; }

        public Angle BodyCOG { get; set; }

        public Angle RouteBearing { get; set; }

        #endregion

        /// <summary>
        /// Builds a new view model on every call, wrapping this observation.
        /// </summary>
        public override ObservationViewModel GetViewModel()
        {
            return new BodyRouteTrackObservationViewModel(this);
        }
    }
}
