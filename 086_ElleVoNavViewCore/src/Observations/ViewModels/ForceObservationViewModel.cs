/*
 * Presents a ForceObservation's force and its sigma as Force unit values under "Properties", with
 * the sigma labelled "Sigma".
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Force")]
    public class ForceObservationViewModel : ObservationViewModel
    {
        public ForceObservationViewModel(ForceObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null if the held observation is not a ForceObservation, which makes both
        /// properties throw.
        /// </summary>
        private ForceObservation ForceObservation =>
            observation as ForceObservation;

        [Category("Properties")]
        [DisplayName("Force")]
        public Force Force => ForceObservation.Force;

        [Category("Properties")]
        [DisplayName("Sigma")]
        public Force SigmaForce => ForceObservation.SigmaForce;

        /// <summary>
        /// Assigns through the inherited Observation property without this, the same as
        /// this.Observation elsewhere; non-ForceObservation arguments are ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is ForceObservation force)
            {
                Observation = force;
            }
        }
    }
}
