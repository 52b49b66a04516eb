/*
 * Device view model for the R2Sonic device. It shows the main stream's raw traffic in hexadecimal
 * on the status page and opens the configuration dialog. Settings are edited on a copy of the
 * device Config and handed to UpdateConfig only when the dialog returns true.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.IO.R2Sonic.Models;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;


namespace ElleVo.IO.R2Sonic.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly R2SonicDevice device;

        public MainViewModel(R2SonicDevice item)
            : base(item)
        {
            device = item;
        }

        /// <summary>
        /// Only the main bathymetry strategy's transport is shown; the optional streams get no
        /// status page here.
        /// </summary>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Hexadecimal }
            };
        }

        /// <summary>
        /// Opens the configurtion dialog for the device, allowing the user to
        /// change setting.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            // Any exception from showing the dialog or applying the result is caught and
            // discarded.
            try
            {
                // Editing a copy means a cancelled dialog leaves the device settings unchanged.
                var clonedConfig = new Config(device.Config);
                var result = DialogHelper.ShowDialog(new ConfigureViewModel(clonedConfig), null,
                    new Dictionary<string, object>
                    {
                        { "SizeToContent", SizeToContent.WidthAndHeight },
                        { "Owner", Application.Current.MainWindow },
                        { "ShowInTaskbar", false }
                    });
                // UpdateConfig compares values itself and skips the reload when no flag changed.
                if (result == true && clonedConfig != device.Config)
                {
                    device.UpdateConfig(clonedConfig);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets whether the device has user configurable setting. This enables
        /// a tool configure button in the device sidebar.
        /// </summary>
        public override bool CanConfigureDeviceSettings
        {
            get { return base.CanConfigureDeviceSettings; }
        }
    }
}
