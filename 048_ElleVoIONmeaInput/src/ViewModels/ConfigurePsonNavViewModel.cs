/*
 * Provides a wizard page for a PSONNAV strategy's expected update frequency, sentence-time flag
 * and latency. The text properties parse user input and keep numeric copies. The copies are loaded
 * when the strategy is assigned and pushed back by SaveChanges.
 */
using System;

using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Telegrams;
using ElleVo.IODevice;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    internal class ConfigurePsonNavViewModel : ConfigurationPageViewModelBase
    {
        #region Private Fields

        private PsonNavStrategy psonNavStrategy;
        private double expectedUpdateFrequency;
        private bool useSentenceTime;
        private TimeSpan latency;

        #endregion

        #region Construction

        public ConfigurePsonNavViewModel(PsonNavStrategy psonNavStrategy, string displayName)
            : base(DialogButtons.OkCancel)
        {
            DisplayName = displayName;
            PsonNavStrategy = psonNavStrategy;
        }

        #endregion

        #region Public Properties

        public PsonNavStrategy PsonNavStrategy
        {
            get
            {
                return psonNavStrategy;
            }

            // Unlike the 1 PPS page, there is no equality check here, so reassigning the same
            // strategy reloads the values, which RevertChanges relies on.
            protected set
            {
                psonNavStrategy = value;

                // The frequency and latency fields are set directly without change notifications.
                // UseSentenceTime goes through its property and so notifies both itself and its
                // inverse.
                this.expectedUpdateFrequency = psonNavStrategy.ExpectedUpdateFrequency;
                this.UseSentenceTime = psonNavStrategy.UseSentenceTime;
                this.latency = psonNavStrategy.Latency;
            }
        }

        /// <summary>
        /// Gets or sets the expected update frequency.
        /// </summary>
        /// <value>
        /// The expected update frequency.
        /// </value>
        public string ExpectedUpdateFrequency
        {
            get
            {
                // Formats with three decimals and a unit. For example, 2 becomes "2.000 Hz".
                return this.expectedUpdateFrequency.ToString("0.000 Hz");
            }

            set
            {
                // Pulls the number out of the typed text, so input that includes the unit, such as
                // "5 Hz", is also handled.
                var newValue = value.ExtractNumber();
                if (newValue.IsValid() && newValue != this.expectedUpdateFrequency)
                {
                    // Zero or negative values are not stored, but the notification below still
                    // fires. For example, entering "-1" over 2 Hz makes the view read back "2.000
                    // Hz".
                    if (newValue > 0)
                        this.expectedUpdateFrequency = newValue;

                    this.NotifyOfPropertyChange();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use sentence time].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use sentence time]; otherwise, <c>false</c>.
        /// </value>
        public bool UseSentenceTime
        {
            get
            {
                return this.useSentenceTime;
            }

            set
            {
                if (value != this.useSentenceTime)
                {
                    this.useSentenceTime = value;
                    this.NotifyOfPropertyChange();
                    // The inverse property has no setter of its own, so it must be announced
                    // whenever the flag changes.
                    this.NotifyOfPropertyChange(() => this.UseSentenceTimeNot);
                }
            }
        }

        /// <summary>
        /// Negation of UseSentenceTime, offered so a view can bind to the opposite state directly.
        /// </summary>
        public bool UseSentenceTimeNot => !this.UseSentenceTime;

        /// <summary>
        /// Gets or sets the latency.
        /// </summary>
        /// <value>
        /// The latency.
        /// </value>
        public string Latency
        {
            get
            {
                return this.latency.ToAgeSecondsString();
            }

            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != this.latency)
                {
                    // Limited to the device-wide latency bounds. A parsed value outside them is
                    // stored at the nearer bound.
                    this.latency = timeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    this.NotifyOfPropertyChange();
                }
            }
        }

        #endregion

        #region Public Methods

        public override bool IsValid() => true;

        public override void SaveChanges()
        {
            if (psonNavStrategy.ExpectedUpdateFrequency != this.expectedUpdateFrequency)
                psonNavStrategy.ExpectedUpdateFrequency = this.expectedUpdateFrequency;

            if (psonNavStrategy.UseSentenceTime != UseSentenceTime)
                psonNavStrategy.UseSentenceTime = UseSentenceTime;

            if (psonNavStrategy.Latency != this.latency)
                psonNavStrategy.Latency = this.latency;
        }

        /// <summary>
        /// Reassigning the held strategy re-runs the setter and discards the unsaved edits.
        /// </summary>
        public override void RevertChanges()
        {
            PsonNavStrategy = psonNavStrategy;
        }

        #endregion
    }
}
