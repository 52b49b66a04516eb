/*
 * Wraps one timestamped LasTelegram so it can travel as an observation, shown through its own view
 * model under a localized name.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using Common.Las.Core;
    using LocalizedResources;
    using ViewModels;

    [DisplayName("LAS Telegram")]
    public class LasTelegramObservation : Observation
    {
        public LasTelegramObservation(TimeSpan systemTime, LasTelegram telegram)
            : base(systemTime)
        {
            LasTelegram = telegram;
        }

        public override string DisplayName { get { return Strings.LasTelegram; } }

        /// <summary>
        /// Browsable(false) keeps the telegram object out of property-grid browsing of the
        /// observation.
        /// </summary>
        [Browsable(false)]
        public LasTelegram LasTelegram { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new LasTelegramObservationViewModel(this);
        }
    }
}
