/*
 * Lets a user edit the latency and heading sigma of an NMEA HDT strategy on an OK/Cancel
 * configuration page. Assigning NmeaHdtStrategy copies both values from the strategy into private
 * fields. SaveChanges writes changed values back to the strategy, and RevertChanges reloads them
 * from it.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IO.NmeaInput.Models;
using ElleVo.IODevice;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigureHdtViewModel : ConfigurationPageViewModelBase
    {
        private NmeaHdtStrategy nmeaHdtStrategy;
        private Angle sigmaHeading;
        private System.TimeSpan latency;

        public ConfigureHdtViewModel(NmeaHdtStrategy nmeaHdtStrategy, string displayName)
            : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            DisplayName = displayName;
            NmeaHdtStrategy = nmeaHdtStrategy;
        }

        public NmeaHdtStrategy NmeaHdtStrategy
        {
            get { return nmeaHdtStrategy; }
            protected set
            {
                // Latency is copied directly, but sigma goes through its property setter, so a
                // loaded sigma is normalized, clamped and announced.
                nmeaHdtStrategy = value;
                latency = nmeaHdtStrategy.Latency;
                SigmaHeading = nmeaHdtStrategy.SigmaHeading;
            }
        }

        public Angle SigmaHeading
        {
            get { return sigmaHeading; }
            set
            {
                // Normalizes the angle first, then limits it to 0–180 degrees, so any result above
                // 180 is stored as 180.
                sigmaHeading = value
                    .Normalize()
                    .Clamp(
                        Angle.FromDegrees(0),
                        Angle.FromDegrees(180));
                NotifyOfPropertyChange(() => SigmaHeading);
            }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                // Unparseable text is ignored, and an unchanged value raises no notification.
                var newLatency = value.ParseStringToTimeSpan();
                if (newLatency.HasValue && newLatency != latency)
                {
                    // Out-of-range latencies are stored as the nearest Device limit.
                    latency = newLatency.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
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
            if (nmeaHdtStrategy.Latency != latency)
            {
                nmeaHdtStrategy.Latency = latency;
            }

            // Compares against the coerced sigma, so only a value that actually changed is
            // written.
            if (nmeaHdtStrategy.SigmaHeading != SigmaHeading)
            {
                nmeaHdtStrategy.SigmaHeading = SigmaHeading;
            }
        }

        public override void RevertChanges()
        {
            // Reassigning the current instance discards edits by reloading both values.
            NmeaHdtStrategy = nmeaHdtStrategy;
        }
    }
}
