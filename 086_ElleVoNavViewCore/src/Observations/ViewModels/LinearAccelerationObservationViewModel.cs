/*
 * Shows a LinearAccelerationObservation's X, Y and Z accelerations as LinearAcceleration values
 * under "Properties", each read directly from the held observation.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Linear Acceleration")]
    public class LinearAccelerationObservationViewModel : ObservationViewModel
    {
        public LinearAccelerationObservationViewModel(LinearAccelerationObservation observation)
            : base(observation)
        {
        }

        /// <summary>
        /// Returns null when the held observation is of another type; in that case every property
        /// below throws on access.
        /// </summary>
        private LinearAccelerationObservation LinearAccelerationObservation =>
            observation as LinearAccelerationObservation;

        [Category("Properties")]
        [DisplayName("X Acceleration")]
        public LinearAcceleration XAcceleration => LinearAccelerationObservation.XAcceleration;

        [Category("Properties")]
        [DisplayName("Y Acceleration")]
        public LinearAcceleration YAcceleration => LinearAccelerationObservation.YAcceleration;

        [Category("Properties")]
        [DisplayName("Z Acceleration")]
        public LinearAcceleration ZAcceleration => LinearAccelerationObservation.ZAcceleration;
        
        /// <summary>
        /// Keeps the existing observation when given null or a different observation type.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is LinearAccelerationObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
