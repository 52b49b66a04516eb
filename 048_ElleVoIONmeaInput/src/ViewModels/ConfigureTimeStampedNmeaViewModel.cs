/*
 * Adds a sentence-time option to the generic NMEA page for strategies that carry their own
 * timestamps. The flag is copied from the strategy at construction. SaveChanges writes it before
 * the base values, and RevertChanges restores it before the base values.
 */
using Caliburn.Micro;

using ElleVo.Common.Units;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigureTimeStampedNmeaViewModel : ConfigureNmeaViewModel
    {
        #region Fields

        private bool useSentenceTime;

        #endregion

        #region Construction

        public ConfigureTimeStampedNmeaViewModel(TimeStampedNmeaStrategy nmeaStrategy, string displayName)
            : base(nmeaStrategy, displayName)
        {
            this.useSentenceTime = nmeaStrategy.UseSentenceTime;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A cast of the base strategy; it gives null if that strategy is not time-stamped.
        /// </summary>
        private TimeStampedNmeaStrategy TimeStampedNmeaStrategy => NmeaStrategy as TimeStampedNmeaStrategy;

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
                if (this.useSentenceTime == value)
                    return;

                this.useSentenceTime = value;
                NotifyOfPropertyChange();
            }
        }

        #endregion

        #region Public Methods

        public override bool IsValid() => true;

        public override void SaveChanges()
        {
            // Written without a difference check, then the base saves its own values.
            TimeStampedNmeaStrategy.UseSentenceTime = this.useSentenceTime;

            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // Set through the property so the view is notified if the reverted value differs.
            this.UseSentenceTime = TimeStampedNmeaStrategy.UseSentenceTime;

            base.RevertChanges();
        }

        #endregion
    }
}
