/*
 * View model for an RTCM3 observation, labelled "RTCM3" through DisplayName; it hands the
 * observation to ObservationViewModel and adds nothing.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.RTCM.RTCM3.ObservationViewModels
{
    [DisplayName("RTCM3")]
    public class Rtcm3TelegramObservationViewModel : ObservationViewModel
    {
        public Rtcm3TelegramObservationViewModel(RTCM3Observation observation)
            : base(observation)
        {
        }
    }
}
