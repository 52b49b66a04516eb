/*
 * Edits one Model803Config for the configure dialog, exposing its data format directly and its
 * latency as text. On initialization Config is replaced by a new Model803Config built from it.
 * Edits then apply to that object, which ConfigureViewModel reads back through Config.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.Time;
using ElleVo.IO.ValeportSV.Model803.Models;

namespace ElleVo.IO.ValeportSV.Model803.ViewModels
{
    class Model803ConfigViewModel :
        Screen
    {
        public Model803ConfigViewModel(Model803Config config)
        {
            Config = config;
            DataFormatOptions = new BindableCollection<Tuple<SpeedUnit, string>>(Model803Config.DataFormatOptions);
        }

        public Model803Config Config { get; set; }

        public BindableCollection<Tuple<SpeedUnit, string>> DataFormatOptions { get; }

        public SpeedUnit DataFormat
        {
            get
            {
                return Config.DataFormat;
            }
            set
            {
                Config.DataFormat = value;
            }
        }

        protected override void OnInitialize()
        {
            UpdateFromModel();
            base.OnInitialize();
        }

        private void UpdateFromModel()
        {
            Config = new Model803Config(Config);

            NotifyOfPropertyChange(nameof(UpdateFromModel));
        }

        public string Latency
        {
            get
            {
                return Config.Latency.ToAgeSecondsString(3);
            }
            // Text that does not parse leaves the latency unchanged. A parsed value is clamped to
            // the range MinimumLatency to MaximumLatency, so anything above the maximum is stored
            // as the maximum. The change notice makes the view show the clamped value.
            set
            {
                var latencyValue = value.ParseStringToTimeSpan();
                if (!latencyValue.HasValue)
                {
                    return;
                }

                Config.Latency = latencyValue.Value.Clamp(Model803Config.MinimumLatency, Model803Config.MaximumLatency);
                NotifyOfPropertyChange(nameof(Latency));
            }
        }
    }
}
