/*
 * Shows a SurgeSwayObservation's surge and sway under "Properties" as strings. Their text comes
 * from the unit types' own ToString rather than from the formatting helpers used by the segment
 * view models.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Surge/Sway")]
    public class SurgeSwayObservationViewModel : ObservationViewModel
    {
        public SurgeSwayObservationViewModel(SurgeSwayObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Null when the held observation is not a SurgeSwayObservation, and both properties then
        /// throw.
        /// </summary>
        private SurgeSwayObservation SurgeSwayObservation =>
            observation as SurgeSwayObservation;

        [Category("Properties")]
        [DisplayName("Surge")]
        public string Surge => SurgeSwayObservation.Surge.ToString();
        
        [Category("Properties")]
        [DisplayName("Sway")]
        public string Sway => SurgeSwayObservation.Sway.ToString();
        
        /// <summary>
        /// Only a SurgeSwayObservation replaces the held observation.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is SurgeSwayObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
