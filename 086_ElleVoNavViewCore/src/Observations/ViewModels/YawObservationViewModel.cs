/*
 * Shows a YawObservation's yaw and its sigma as strings produced by their own ToString.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("Yaw")]
    public class YawObservationViewModel : ObservationViewModel
    {
        public YawObservationViewModel(YawObservation observation)
            : base(observation)
        {
        }

        private YawObservation YawObservation =>
            observation as YawObservation;

        /// <summary>
        /// The member is named Heading but its grid label is "Yaw", so code that binds by name must
        /// use Heading; SigmaHeading below likewise appears as "σ Yaw".
        /// </summary>
        [Category("Properties")]
        [DisplayName("Yaw")]
        public string Heading => YawObservation.Yaw.ToString();
        
        [Category("Properties")]
        [DisplayName("σ Yaw")]
        public string SigmaHeading => YawObservation.SigmaYaw.ToString();
        
        /// <summary>
        /// Only a YawObservation replaces the held one.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is YawObservation yaw)
            {
                this.Observation = yaw;
            }
        }
    }
}
