/*
 * Displays a HeaveObservation's heave and sigma heave, both Length values, in the "Properties"
 * group, reading them from the held observation each time.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Heave")]
    public class HeaveObservationViewModel : ObservationViewModel
    {
        public HeaveObservationViewModel(HeaveObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Uses as, so a held observation of another type gives null here and both properties below
        /// throw NullReferenceException.
        /// </summary>
        private HeaveObservation HeaveObservation =>
            observation as HeaveObservation;

        [Category("Properties")]
        [DisplayName("Heave")]
        public Length Heave => HeaveObservation.Heave;

        [Category("Properties")]
        [DisplayName("Sigma Heave")]
        public Length SigmaHeave => HeaveObservation.SigmaHeave;

        /// <summary>
        /// Only another HeaveObservation replaces the current one; null and other types are
        /// silently skipped.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is HeaveObservation heave)
            {
                this.Observation = heave;
            }
        }
    }
}
