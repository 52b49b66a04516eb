/*
 * Exposes the Value of a BooleanObservation as a single property labelled "Boolean", read from the
 * held observation on every access.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Boolean")]
    public class BooleanObservationViewModel : ObservationViewModel
    {
        public BooleanObservationViewModel(BooleanObservation observation)
            : base(observation)
        {
        }

        private BooleanObservation BooleanObservation =>
            observation as BooleanObservation;

        /// <summary>
        /// Reads Value through the as-cast accessor, so a held observation of another type would
        /// make this throw NullReferenceException.
        /// </summary>
        [Category("Properties")]
        [DisplayName("Boolean")]
        public bool Boolean => BooleanObservation.Value;
        
        /// <summary>
        /// Assigns only a BooleanObservation; other types and null are skipped.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is BooleanObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
