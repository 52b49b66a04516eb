/*
 * Lets a user edit the latency and the port and starboard engine cable count scalars of an NMEA
 * DWA strategy on an OK/Cancel configuration page. Assigning NmeaDwaStrategy copies the strategy's
 * current values into private fields, and the page edits only those copies. SaveChanges writes the
 * copies back to the strategy. RevertChanges reloads them from the same strategy, which discards
 * any unsaved edits.
 */
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.Framework.ViewModels;
using ElleVo.IODevice;
using ElleVo.IO.NmeaInput.Models;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class ConfigureDwaViewModel : ConfigurationPageViewModelBase
    {
        /// <summary>
        /// Holds the strategy edited by this page; it is written to only in SaveChanges.
        /// </summary>
        private NmeaDwaStrategy nmeaDwaStrategy;
        private double portEngineCableCountScalar;
        private double stbdEngineCableCountScalar;
        private System.TimeSpan latency;

        public ConfigureDwaViewModel(NmeaDwaStrategy nmeaDwaStrategy, string displayName)
            : base(DialogButtons.OK | DialogButtons.Cancel)
        {
            DisplayName = displayName;
            NmeaDwaStrategy = nmeaDwaStrategy;
        }

        public NmeaDwaStrategy NmeaDwaStrategy
        {
            get { return nmeaDwaStrategy; }
            protected set
            {
                // The fields are loaded straight from the strategy here, bypassing the property
                // setters' coercion.
                nmeaDwaStrategy = value;
                latency = nmeaDwaStrategy.Latency;
                portEngineCableCountScalar = nmeaDwaStrategy.PortEngineCableCountScalar;
                stbdEngineCableCountScalar = nmeaDwaStrategy.StbdEngineCableCountScalar;
            }
        }

        public double PortEngineCableCountScalar
        {
            get { return portEngineCableCountScalar; }
            set
            {
                // A zero or negative scalar is replaced by 1, so -2 or 0 becomes 1, while 0.5 is
                // kept as entered.
                portEngineCableCountScalar = value <= 0.0
                    ? 1
                    : value;
                NotifyOfPropertyChange(() => PortEngineCableCountScalar);
            }
        }

        public double StbdEngineCableCountScalar
        {
            get { return stbdEngineCableCountScalar; }
            set
            {
                stbdEngineCableCountScalar = value <= 0.0
                    ? 1 
                    : value;
                NotifyOfPropertyChange(() => StbdEngineCableCountScalar);
            }
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                // Text that cannot be parsed yields no value and is ignored, leaving the current
                // latency unchanged.
                var newLatency = value.ParseStringToTimeSpan();
                if (newLatency.HasValue && newLatency != latency)
                {
                    // The equality check runs before clamping, so an out-of-range entry still
                    // takes effect as the nearest limit.
                    latency = newLatency.Value.Clamp(Device.MinimumLatency, Device.MaximumLatency);
                    NotifyOfPropertyChange(() => Latency);
                }
            }
        }

        public override bool IsValid()
        {
            // Always true, because the setters coerce or reject input before storing it.
            return true;
        }

        public override void SaveChanges()
        {
            // Only values that differ from the strategy are assigned, so unchanged settings are
            // never written.
            if (nmeaDwaStrategy.Latency != latency)
            {
                nmeaDwaStrategy.Latency = latency;
            }

            if (nmeaDwaStrategy.PortEngineCableCountScalar != portEngineCableCountScalar)
            {
                nmeaDwaStrategy.PortEngineCableCountScalar = portEngineCableCountScalar;
            }

            if (nmeaDwaStrategy.StbdEngineCableCountScalar != stbdEngineCableCountScalar)
            {
                nmeaDwaStrategy.StbdEngineCableCountScalar = stbdEngineCableCountScalar;
            }
        } 

        public override void RevertChanges()
        {
            // Reassigning the same instance reruns the setter, which reloads every field from the
            // strategy.
            NmeaDwaStrategy = nmeaDwaStrategy;
        }
    }
}
