/*
 * Edits a HypermagConfig in place for a settings view and enforces limits as each value is set.
 * The sensor count is never stored below one, so entering 0 stores 1. Latency is parsed from text:
 * input that cannot be parsed is ignored, and valid input is clamped between the config's minimum
 * and maximum.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Telvalor.Hypermag.Models;

namespace ElleVo.IO.Telvalor.Hypermag.ViewModels
{
    internal class HypermagConfigViewModel : Screen
    {
        public HypermagConfigViewModel(HypermagConfig config)
        {
            Config = config;
        }

        public HypermagConfig Config { get; }

        public bool UseMessageTime
        {
            get => Config.UseMessageTime;
            set => Config.UseMessageTime = value;
        }

        public int NumSensors
        {
            get => Config.NumSensors;
            set => Config.NumSensors = Math.Max(1, value);
        }

        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString(3);
            set
            {
                var timespan = value.ParseStringToTimeSpan();
                if (timespan == null) return;

                Config.Latency = timespan.Value.Clamp(
                    HypermagConfig.MinimumLatency,
                    HypermagConfig.MaximumLatency);
                // Raised after clamping so the view shows the stored value; an entry out of range
                // is displayed again as the nearest limit.
                NotifyOfPropertyChange(nameof(Latency));
            }
        }
    }
}
