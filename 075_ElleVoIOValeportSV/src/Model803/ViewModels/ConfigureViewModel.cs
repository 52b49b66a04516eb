/*
 * Backs the Model 803 configuration dialog. UpdateDataRate and UpdateDataFormat send data rate and
 * data format to the instrument at once. The decode settings are edited through a
 * Model803ConfigViewModel and are handed to the device only by Ok.
 */
using Caliburn.Micro;
using ElleVo.Common.Units;
using ElleVo.IO.ValeportSV.Model803.Models;

namespace ElleVo.IO.ValeportSV.Model803.ViewModels
{
    class ConfigureViewModel
        : Screen
    {
        public DataRate DataRate { get; set; } = DataRate.Hz1;

        public ConfigureViewModel(Model803Device device)
        {
            DisplayName = "Configure Model 803";
            Device = device;

            // The editor works on a new Model803Config built from the decode strategy's current
            // Config, not on that Config object itself.
            ConfigViewModel = new Model803ConfigViewModel(new Model803Config(Device.Model803DecodeStrategy.Config));
            DataRateOptions = new BindableCollection<System.Tuple<DataRate, string>>(Model803Config.DataRateOptions);
            DataFormatOptions = new BindableCollection<System.Tuple<SpeedUnit, string>>(Model803Config.DataFormatOptions);
        }

        public Model803Device Device { get; }

        public Model803ConfigViewModel ConfigViewModel { get; }

        // Data Rate
        public BindableCollection<System.Tuple<DataRate, string>> DataRateOptions { get; }

        // Output Format
        public BindableCollection<System.Tuple<SpeedUnit, string>> DataFormatOptions { get; }

        public SpeedUnit DataFormat { get; set; }

        public void UpdateDataRate()
        {
            Device.SetDataRate(DataRate);
        }

        public void UpdateDataFormat()
        {
            Device.SetDataFormat(DataFormat);
        }

        public void Ok()
        {
            Device.UpdateConfig(ConfigViewModel.Config);
            TryClose();
        }

        /// <summary>
        /// Cancel skips UpdateConfig, so config edits are dropped, but rate or format commands
        /// already sent stay in effect.
        /// </summary>
        public void Cancel()
        {
            TryClose();
        }
    }
}
