/*
 * Shows a TorqueObservation's torque and its sigma as Torque unit values under "Properties".
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Torque")]
    public class TorqueObservationViewModel : ObservationViewModel
    {
        public TorqueObservationViewModel(TorqueObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Yields null when the held observation is not a TorqueObservation, so both properties
        /// would throw.
        /// </summary>
        private TorqueObservation TorqueObservation =>
            observation as TorqueObservation;

        [Category("Properties")]
        [DisplayName("Torque")]
        public Torque Torque => TorqueObservation.Torque;

        [Category("Properties")]
        [DisplayName("Sigma")]
        public Torque SigmaTorque => TorqueObservation.SigmaTorque;

        /// <summary>
        /// Assigns only when the argument is a TorqueObservation; null and other types change
        /// nothing.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is TorqueObservation force)
            {
                Observation = force;
            }
        }
    }
}
