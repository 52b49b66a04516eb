/*
 * Wraps a TimeTriggerObservation under the display name "Time Trigger" but exposes no properties
 * of its own. The class name says TimeEvent, while the observation type it takes is
 * TimeTriggerObservation.
 */
using System.ComponentModel;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Time Trigger")]
    public class TimeEventObservationViewModel : ObservationViewModel
    {
        public TimeEventObservationViewModel(TimeTriggerObservation observation)
            : base(observation)
        {
        }

        private TimeTriggerObservation TimeEventObservation =>
            observation as TimeTriggerObservation;

        /// <summary>
        /// Assigns only a TimeTriggerObservation; anything else is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is TimeTriggerObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
