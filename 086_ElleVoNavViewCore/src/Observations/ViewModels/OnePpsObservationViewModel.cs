/*
 * Presents a OnePpsObservation as two strings in separate categories: the system time of the pulse
 * and the UTC time taken from the PPS message. Each has Description text that property displays
 * can show as help.
 */
using System.ComponentModel;
using ElleVo.Common.Time;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("1 PPS")]
    public class OnePpsObservationViewModel : ObservationViewModel
    {
        public OnePpsObservationViewModel(OnePpsObservation observation)
            : base(observation)
        {
        }

        private OnePpsObservation OnePpsObservation =>
            observation as OnePpsObservation;
        
        /// <summary>
        /// Formatted with ToUtcToTimeUserString on each read, while MessageUtcTime below uses plain
        /// ToString, so the two strings may follow different formats.
        /// </summary>
        [Category("1 PPS Pulse")]
        [DisplayName("Pulse System Time")]
        [Description("The system time of the 1 PPS pulse")]
        public string PulseSystemTime => OnePpsObservation.SystemTime.ToUtcToTimeUserString();
        
        [Category("1 PPS Message")]
        [DisplayName("UTC Time")]
        [Description("The UTC time extracted from the 1 PPS message")]
        public string MessageUtcTime => OnePpsObservation.PpsUtcTime.ToString();

        /// <summary>
        /// A null or non-OnePpsObservation argument is ignored.
        /// </summary>
        public override void Update(Observation observation)
        {
            if (observation is OnePpsObservation obs)
            {
                this.Observation = obs;
            }
        }
    }
}
