/*
 * Exposes the key-to-object map of a CompoundObservation under a "Compound" category, so a
 * property display can show its entries.
 */
using System.ComponentModel;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Compound")]
    public class CompoundObservationViewModel : ObservationViewModel
    {
        public CompoundObservationViewModel(CompoundObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Yields null when the held observation is not a CompoundObservation, and Compound would
        /// then throw.
        /// </summary>
        private CompoundObservation CompoundObservation =>
            observation as CompoundObservation;

        [Category("Compound")]
        public Dictionary<string, object> Compound => CompoundObservation.Compound;

        /// <summary>
        /// Only a CompoundObservation replaces the held one; other types and null are ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is CompoundObservation compound)
            {
                this.Observation = compound;
            }
        }
    }
}
