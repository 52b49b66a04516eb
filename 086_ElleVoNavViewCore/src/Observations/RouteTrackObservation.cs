using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Position of a point relative to a route: tracked segment, along-track and cross-track
    /// offsets, and steering heading.
    /// </summary>
    [DataContract]
    [DisplayName("Point Route Track")]
    public class RouteTrackObservation : Observation
    {
        public RouteTrackObservation(TimeSpan systemTime, int trackedSegment, Length alongTrack, Length alongSegment, Length horizCrossTrack, Length vertCrossTrack, Angle headingToSteer) 
            : base(systemTime)
        {
            TrackedSegment = trackedSegment;
            AlongTrack = new Length(alongTrack);
            AlongSegment = new Length(alongSegment);
            HorizCrossTrack = new Length(horizCrossTrack);
            VertCrossTrack = new Length(vertCrossTrack);
            HeadingToSteer = new Angle(headingToSteer);
        }

        #region DisplayInfo

        public override string DisplayName
        {
            get { return Strings.PointRouteTrack; }
        }

        /// <summary>
        /// Hidden from property browsers; the index is kept for internal use only.
        /// </summary>
        [Browsable(false)]
        [DerivedProperty]
        public int TrackedSegment { get; set; }

        /// <summary>
        /// Along Track Error (+/-) beyond end of route
        /// </summary>
        [DisplayName("Delta North")]
        public Length AlongTrack { get; set; }

        /// <summary>
        /// Along Track Distance: position relative to start of segment
        /// </summary>
        [DisplayName("Along Track Distance")]
        public Length AlongSegment { get; set; }


        /// <summary>
        /// Cross Track Error: horizontal displacement from track
        /// </summary>
        [DisplayName("Cross Track Distance")]
        public Length HorizCrossTrack { get; set; }

        /// <summary>
        /// Vertical Cross Track Error: vertical displacement from track
        /// </summary>
        [DisplayName("Vertical Cross Track")]
        public Length VertCrossTrack { get; set; }

        /// <summary>
        /// Heading For Track Intercept: relative direction to steer
        /// </summary>
        [DisplayName("Heading to Steer")]
        public Angle HeadingToSteer { get; set; }

        #endregion

        public override ObservationViewModel GetViewModel()
        {
            return new RouteTrackObservationViewModel(this);
        }
    }
}
