/*
 * Read-only property-grid view of a VolatileStatus. Booleans are shown as "True"/"False" strings,
 * and each battery is wrapped once, at construction, in a BatteryDetailsViewModel.
 * LowBatteryWarning and IsBatteryLow both split each battery's Capacity text on '/' and parse the
 * second part as a number. The warning text appears for values up to and including 5, while
 * IsBatteryLow is true only below 5. A value of exactly 5 therefore produces warning text while
 * IsBatteryLow stays false.
 */
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Time;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ElleVo.Acoustics.ViewModels
{
    [DisplayName("Volatile Status")]
    public class VolatileStatusViewModel
    {
        private VolatileStatus volatileStatus;

        public VolatileStatusViewModel(VolatileStatus volatileStatus)
        {
            if (volatileStatus == null)
            {
                throw new System.ArgumentNullException();
            }

            this.volatileStatus = volatileStatus;

            this.BatteryDetails = new List<BatteryDetailsViewModel>();
            // The list of wrappers is built once here, so batteries later added to or removed from
            // the model's list are not reflected.
            foreach (var batteryDetails in volatileStatus.BatteryDetails)
            {
                this.BatteryDetails.Add(new BatteryDetailsViewModel(batteryDetails));
            }
        }

        public string AgeLast
        {
            get
            {
                var age = TimeController.UtcNow - volatileStatus.UtcTimeStamp;
                return $"({age.ToAgeString()}) {volatileStatus.UtcTimeStamp.ToDateTimeUserString()}";
            }
        }

        public string WakeUpTone => volatileStatus.WakeUpTone.ToString();

        public string HprChannel => volatileStatus.HprChannel;

        [DisplayName("External Power")]
        public string ExternalPower => volatileStatus.ExternalPower ? bool.TrueString : bool.FalseString;

        public string Tilt => volatileStatus.Tilt ? bool.TrueString : bool.FalseString;

        public string Override
            => volatileStatus.Override ? bool.TrueString : bool.FalseString;
        public string LowBatteryWarning
        {
            get
            {
                var builder = new StringBuilder();

                if(BatteryDetails != null)
                {
                    foreach (var battery in BatteryDetails)
                    {

                        if (battery.Capacity != null)
                        {
                            // Only text with exactly two parts around '/' is used, and only the
                            // second part is parsed. For example, "80/3.5" yields 3.5, which
                            // triggers a warning showing "3.5%".
                            var cap = battery.Capacity.Split('/');
                            if (cap.Count() == 2)
                            {
                                if (double.TryParse(cap[1], out var capacity) && capacity <= 5)
                                {
                                    // Messages for several batteries are appended with no
                                    // separator between them. The closing sentence depends on
                                    // whether Override is set.
                                    builder.Append($"Battery {battery.Number} has a remaining charge of " +
                                        $"{capacity.ToString("0.0")}%, " +
                                        $"{(volatileStatus.Override ? "Override has been set." : "Override must be set in order to use compatt.")}");
                                }
                            }
                        }
                    }
                }

                return builder.ToString();
            }
        }

        public bool IsBatteryLow
        {
            get
            {
                if (BatteryDetails != null)
                {
                    foreach (var battery in BatteryDetails)
                    {
                        if (battery.Capacity != null)
                        {
                            var cap = battery.Capacity.Split('/');
                            if (cap.Count() == 2)
                            {
                                // The comparison is strictly below 5 here, so a battery at exactly
                                // 5 does not make this true.
                                if (double.TryParse(cap[1], out var capacity) && capacity < 5)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }
        public string Casius => volatileStatus.Casius ? bool.TrueString : bool.FalseString;

        [Category("Batteries")]
        [ExpandableObject]
        public IList<BatteryDetailsViewModel> BatteryDetails { get; private set; }
    }
}
