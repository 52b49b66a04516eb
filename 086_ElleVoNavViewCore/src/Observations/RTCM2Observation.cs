/*
 * Wraps one timestamped RTCM2Telegram as an observation, giving it a localized display name and
 * the RTCM2 telegram view model.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using LocalizedResources;
    using RTCM.RTCM2;
    using RTCM.RTCM2.ObservationViewModels;
    using ViewModels;

    [DisplayName("RTCM2 Telegram")]
    public class RTCM2Observation : Observation
    {
        public RTCM2Observation(TimeSpan systemTime, RTCM2Telegram telegram)
            : base(systemTime)
        {
            RTCM2Telegram = telegram;
        }

        public override string DisplayName { get { return Strings.RTCM2Telegram; } }

        /// <summary>
        /// Browsable(false) keeps the telegram object out of property-grid browsing of this
        /// observation.
        /// </summary>
        [Browsable(false)]
        public RTCM2Telegram RTCM2Telegram { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new Rtcm2TelegramObservationViewModel(this);
        }
    }
}
