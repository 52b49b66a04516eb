/*
 * Holds one two-way ranging exchange as a travel time and a turn-around time, plus settable source
 * and target locations and a range accuracy. The time-only constructor leaves both times at
 * TimeSpan.Zero, and because they are get-only they cannot be filled in later.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("2-Way Range")]
    public class TwoWayRangeObservation : Observation
    {
        public TwoWayRangeObservation(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public TwoWayRangeObservation(TimeSpan systemTime, TimeSpan travelTime, TimeSpan turnAroundTime) : base(systemTime)
        {
            TravelTime = travelTime;
            TurnAroundTime = turnAroundTime;
        }

        public override string DisplayName
        {
            get { return Strings.TwoWayRange; }
        }

        [DisplayName("Travel Time")]
        public TimeSpan TravelTime { get; }

        [DisplayName("TAT")]
        public TimeSpan TurnAroundTime { get; }

        /// <summary>
        /// No constructor sets Source, Target or SigmaRange, so callers must assign them after
        /// construction.
        /// </summary>
        public Common.Interfaces.IUniqueLocation Source
        {
            get;
            set; 
        }

        public Common.Interfaces.IUniqueLocation Target
        {
            get;
            set;
        }
        public Length SigmaRange
        {
            get;
            set;
        }

        public override ObservationViewModel GetViewModel()
        {
            return new TwoWayRangeViewModel(this);
        }
    }
}
