/*
 * Edits the update frequency, sentence-time use and latency of an NmeaPtnlAvrStrategy on an
 * OK/Cancel page. The strategy setter copies the three values into cached fields, and the bound
 * properties check edits against them. SaveChanges writes back only changed values, and
 * RevertChanges reloads the cache from the held strategy.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigurePtnlAvrViewModel : ConfigurationPageViewModelBase
    {
        private NmeaPtnlAvrStrategy nmeaPtnlAvrStrategy;
        private double expectedUpdateFrequency;
        private bool useSentenceTime;
        private TimeSpan latency;

        public ConfigurePtnlAvrViewModel(NmeaPtnlAvrStrategy nmeaPtnlAvrStrategy, string displayName) : base(DialogButtons.OkCancel)
        {
            DisplayName = displayName;
            this.NmeaPtnlAvrStrategy = nmeaPtnlAvrStrategy;
        }

        public NmeaPtnlAvrStrategy NmeaPtnlAvrStrategy
        {
            get { return nmeaPtnlAvrStrategy; }
            protected set
            {
                this.nmeaPtnlAvrStrategy = value;
                this.expectedUpdateFrequency = nmeaPtnlAvrStrategy.ExpectedUpdateFrequency;
                // Set through the property, so UseSentenceTimeNot is also notified when the loaded
                // value differs from the cache.
                this.UseSentenceTime = nmeaPtnlAvrStrategy.UseSentenceTime;
                this.latency = nmeaPtnlAvrStrategy.Latency;
            }
        }

        public string ExpectedUpdateFrequency
        {
            get { return expectedUpdateFrequency.ToString("0.000 Hz"); }
            set
            {
                // Input that fails IsValid or equals the cache is ignored. A valid non-positive
                // number is not stored, but the notification still refreshes the view to the old
                // frequency.
                var num = value.ExtractNumber();
                if (num.IsValid() && num != expectedUpdateFrequency)
                {
                    if (num > 0) expectedUpdateFrequency = num;
                    NotifyOfPropertyChange(() => ExpectedUpdateFrequency);
                }
            }
        }

        public bool UseSentenceTime
        {
            get { return useSentenceTime; }
            set
            {
                if (value != useSentenceTime)
                {
                    useSentenceTime = value;
                    NotifyOfPropertyChange(() => UseSentenceTime);
                    // UseSentenceTimeNot is derived from this flag, so it is notified too.
                    NotifyOfPropertyChange(() => UseSentenceTimeNot);
                }
            }
        }

        public bool UseSentenceTimeNot
        {
            get { return !UseSentenceTime; }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != latency)
                {
                    // Unparseable text changes nothing. A parsed latency is clamped to the device
                    // range, so one below Device.MinimumLatency becomes that minimum.
                    latency = timeSpan.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    NotifyOfPropertyChange(() => Latency);
                }
            }
        }

        public override bool IsValid()
        {
            return true;
        }

        public override void SaveChanges()
        {
            // Each value is written only when it differs, so unchanged settings leave the
            // strategy's setters untouched.
            if (nmeaPtnlAvrStrategy.ExpectedUpdateFrequency != expectedUpdateFrequency)
                nmeaPtnlAvrStrategy.ExpectedUpdateFrequency = expectedUpdateFrequency;

            if (nmeaPtnlAvrStrategy.UseSentenceTime != UseSentenceTime)
                nmeaPtnlAvrStrategy.UseSentenceTime = UseSentenceTime;

            if (nmeaPtnlAvrStrategy.Latency != latency)
                nmeaPtnlAvrStrategy.Latency = latency;
        }

        public override void RevertChanges()
        {
            // Reassigning the held strategy reruns the setter, reloading all three cached values
            // and dropping unsaved edits.
            NmeaPtnlAvrStrategy = nmeaPtnlAvrStrategy;
        }
    }
}
