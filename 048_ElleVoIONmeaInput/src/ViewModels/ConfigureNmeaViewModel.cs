/*
 * Edits the expected update frequency and latency of an NmeaStrategy on a page with OK and Cancel
 * buttons. Edits go into cached fields, not into the strategy. The NmeaStrategy setter fills the
 * cache, the string properties parse user edits into it, and SaveChanges writes changed values
 * back. RevertChanges reloads the cache from the same strategy.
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
    public class ConfigureNmeaViewModel : ConfigurationPageViewModelBase
    {
        private NmeaStrategy nmeaStrategy;

        // Cached values
        protected double expectedUpdateFrequency;
        TimeSpan latency;

        public ConfigureNmeaViewModel(NmeaStrategy nmeaStrategy, string displayName) : base(DialogButtons.OkCancel)
        {
            DisplayName = displayName;
            this.NmeaStrategy = nmeaStrategy;
        }

        public NmeaStrategy NmeaStrategy
        {
            get { return nmeaStrategy; }
            protected set
            {
                this.nmeaStrategy = value;
                // Copying into the cache keeps edits local until SaveChanges; the constructor
                // relies on this to fill both fields.
                this.expectedUpdateFrequency = nmeaStrategy.ExpectedUpdateFrequency;
                this.latency = nmeaStrategy.Latency;
            }
        }

        public string ExpectedUpdateFrequency
        {
            get { return expectedUpdateFrequency.ToString("0.000 Hz"); }
            set
            {
                // Input that fails IsValid or equals the cache is ignored. A valid number that is
                // not positive is not stored, but the notification still fires. For example, 0
                // against a cached 10 makes the view re-read and show 10.000 Hz again.
                var num = value.ExtractNumber();
                if (num.IsValid() && num != expectedUpdateFrequency)
                {
                    if (num > 0) expectedUpdateFrequency = num;
                    NotifyOfPropertyChange(() => ExpectedUpdateFrequency);
                }
            }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timeSpan = value.ParseStringToTimeSpan();
                if (timeSpan.HasValue && timeSpan != latency)
                {
                    // Text that does not parse changes nothing. A parsed latency outside the
                    // device range is clamped, so one below Device.MinimumLatency is stored as
                    // that minimum.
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
            // Each value is written only when it differs, so the strategy's setters run only for
            // real changes.
            if (nmeaStrategy.Latency != latency)
                nmeaStrategy.Latency = latency;

            if (nmeaStrategy.ExpectedUpdateFrequency != expectedUpdateFrequency)
                nmeaStrategy.ExpectedUpdateFrequency = expectedUpdateFrequency;
        }

        public override void RevertChanges()
        {
            // Reassigning the held strategy reruns the setter, which drops unsaved edits by
            // reloading the cache.
            NmeaStrategy = nmeaStrategy;
        }
    }
}
