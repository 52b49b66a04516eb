/*
 * Holds the travel time and turn-around time of one two-way exchange, without the location and
 * accuracy properties that TwoWayRangeObservation adds.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("2-Way Travel Time")]
    public class TwoWayTravelTimeObservation : Observation
    {
        /// <summary>
        /// Both times stay TimeSpan.Zero here, and since they have no setters they cannot be
        /// assigned afterwards.
        /// </summary>
        public TwoWayTravelTimeObservation(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public TwoWayTravelTimeObservation(TimeSpan systemTime, TimeSpan travelTime, TimeSpan turnAroundTime)
            : base(systemTime)
        {
            TravelTime = travelTime;
            TurnAroundTime = turnAroundTime;
        }

        public override string DisplayName
        {
            get { return Strings.TwoWayTravelTime; }
        }

        [DisplayName("Travel Time")]
        public TimeSpan TravelTime { get; }

        [DisplayName("TAT")]
        public TimeSpan TurnAroundTime { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new TwoWayTravelTimeViewModel(this);
        }
    }
}
