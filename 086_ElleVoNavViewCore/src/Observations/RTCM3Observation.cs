/*
 * Wraps one timestamped RTCM3Telegram as an observation, giving it a localized display name and
 * the RTCM3 telegram view model.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using LocalizedResources;
    using RTCM.RTCM3;
    using RTCM.RTCM3.ObservationViewModels;
    using ViewModels;

    [DisplayName("RTCM3 Telegram")]
    public class RTCM3Observation : Observation
    {
        public RTCM3Observation(TimeSpan systemTime, RTCM3Telegram telegram)
            : base(systemTime)
        {
            RTCM3Telegram = telegram;
        }

        public override string DisplayName { get { return Strings.RTCM3Telegram; } }

        /// <summary>
        /// Browsable(false) keeps the telegram object out of property-grid browsing of this
        /// observation.
        /// </summary>
        [Browsable(false)]
        public RTCM3Telegram RTCM3Telegram { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new Rtcm3TelegramObservationViewModel(this);
        }
    }
}
