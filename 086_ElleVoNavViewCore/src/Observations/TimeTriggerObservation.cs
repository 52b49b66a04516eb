namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using System;
    using System.Runtime.Serialization;
    using LocalizedResources;
    using ViewModels;

    /// <summary>
    /// A trigger with no other data, marks some event point in time.
    /// </summary>
    [DataContract]
    [DisplayName("Time Trigger")]
    public class TimeTriggerObservation : Observation
    {
        /// <summary>
        /// Carries only its timestamp, so there is nothing to interpolate.
        /// </summary>
        public TimeTriggerObservation(TimeSpan systemTime):
        base(systemTime)
        {
        }

        public override string DisplayName { get { return Strings.TimeTrigger; } }

        public override ObservationViewModel GetViewModel()
        {
            return new TimeEventObservationViewModel(this);
        }
    }
}
