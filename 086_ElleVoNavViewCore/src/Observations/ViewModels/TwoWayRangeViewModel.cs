/*
 * Shows a TwoWayRangeObservation's travel and turnaround times as TimeSpan values, together with
 * the names of its Source and Target, all under "Properties".
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Two-Way Range")]
    public class TwoWayRangeViewModel : ObservationViewModel
    {
        public TwoWayRangeViewModel(TwoWayRangeObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null if the held observation is of another type, which would make every property below
        /// throw.
        /// </summary>
        private TwoWayRangeObservation TwoWayRangeObservation =>
            observation as TwoWayRangeObservation;

        [Category("Properties")]
        [DisplayName("Travel Time")]
        public TimeSpan TravelTime => TwoWayRangeObservation.TravelTime;

        [Category("Properties")]
        [DisplayName("Turnaround Time")]
        public TimeSpan TurnAroundTime => TwoWayRangeObservation.TurnAroundTime;
        
        /// <summary>
        /// Dereferences Source before reading Name, so a null Source throws NullReferenceException;
        /// Target below behaves the same way.
        /// </summary>
        [Category("Properties")]
        [DisplayName("Source")]
        public string Source => TwoWayRangeObservation.Source.Name;

        [Category("Properties")]
        [DisplayName("Target")]
        public string Target => TwoWayRangeObservation.Target.Name;

        /// <summary>
        /// Replaces the observation only with another TwoWayRangeObservation.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is TwoWayRangeObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
