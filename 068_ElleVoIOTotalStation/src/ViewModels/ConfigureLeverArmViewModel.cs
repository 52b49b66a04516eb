/*
 * Edits the lever arm strategy's latency in an OK/Cancel dialog. A local copy is loaded from the
 * strategy, written back only by SaveChanges, and reloaded on revert.
 */
using System;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework;


namespace ElleVo.IO.TotalStation.ViewModels
{
    class ConfigureLeverArmViewModel : SaveableScreen
    {
        private readonly LeverArmDecodeStrategy strategy;
        private TimeSpan latency;

        public ConfigureLeverArmViewModel(LeverArmDecodeStrategy strategy)
            : base(DialogButtons.OK_Cancel)
        {
            this.strategy = strategy;
            UpateFromModel();
        }

        public string Latency
        {
            get { return latency.ToAgeSecondsString(3); }
            set
            {
                var timespan = value.ParseStringToTimeSpan();
                // Unparsable text is ignored. Values are clamped to 0 to 1 second; for example,
                // 2.5 s is stored as 1 s.
                if (timespan != null && timespan != latency)
                {
                    latency = MathHelpers.Clamp(timespan.Value, TimeSpan.Zero, TimeSpan.FromSeconds(1));
                    NotifyOfPropertyChange("Latency");
                }
            }
        }

        public void UpateFromModel()
        {
            latency = strategy.Latency;
            NotifyOfPropertyChange("Latency");
        }

        /// <summary>
        /// Compares the local copy with the strategy, so a value that was only clamped back to the
        /// stored latency counts as unchanged.
        /// </summary>
        public override bool HasChanges()
        {
            return latency != strategy.Latency;
        }

        public override void SaveChanges()
        {
            strategy.Latency = latency;
        }

        public override void RevertChanges()
        {
            UpateFromModel();
        }
    }
}
