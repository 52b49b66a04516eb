/*
 * Shows a ConductivityObservation's conductivity and its sigma, both as Conductivity unit values,
 * under "Properties". The sigma is labelled just "Sigma" in the display.
 */
using System.ComponentModel;
using ElleVo.Common.Units;
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Conductivity")]
    public class ConductivityObservationViewModel : ObservationViewModel
    {
        public ConductivityObservationViewModel(ConductivityObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null when the held observation is of another type, and both properties below
        /// would then throw.
        /// </summary>
        private ConductivityObservation ConductivityObservation =>
            observation as ConductivityObservation;

        [Category("Properties")]
        [DisplayName("Conductivity")]
        public Conductivity Conductivity => ConductivityObservation.Conductivity;

        [Category("Properties")]
        [DisplayName("Sigma")]
        public Conductivity SigmaConductivity => ConductivityObservation.SigmaConductivity;

        /// <summary>
        /// Assigns only a ConductivityObservation, so this path never gives the as-cast above an
        /// object of the wrong type.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is ConductivityObservation conductObs)
            {
                this.Observation = conductObs;
            }
        }
    }
}
