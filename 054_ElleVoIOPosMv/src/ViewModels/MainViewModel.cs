/*
 * Device view model for a POS MV. Its status page shows the device's raw transport stream in hex.
 * Its settings command edits a copy of the configuration in a modal dialog and applies the copy
 * only on OK.
 */
using ElleVo.Framework;
using ElleVo.IO.PosMv.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.IO.PosMv.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly PosMvDevice device;

        public MainViewModel(PosMvDevice item)
            : base(item)
        {
            this.device = item;
        }

        protected override IList<Common.ViewModel.RealTimeViewModelBase> CreateStatusPageModels()
        {
            var transportViewModel = new IODevice.IO.ViewModels.StreamDataTransportViewModel(device.IoStrategy.DataTransport)
            {
                DataEncoding = IODevice.IO.ViewModels.DataEncoding.Hex
            };

            return new Common.ViewModel.RealTimeViewModelBase[]
            {
                transportViewModel
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // Any exception, from building the copy through applying it, is discarded and the
            // command returns silently.
            try
            {
                // The dialog edits this copy, so cancelling leaves the live configuration
                // untouched.
                var clonedConfig = new Config(device.Config);

                bool? result = DialogHelper.ShowDialog(new ConfigureViewModel(clonedConfig),
                                          settings: new Dictionary<string, object>
                                          {
                                              { "SizeToContent", SizeToContent.WidthAndHeight },
                                              { "Owner", Application.Current.MainWindow },
                                              { "ShowInTaskbar", false }
                                          });

                // The dialog's Ok command closes it with true; UpdateConfig runs only then and
                // only when the copy compares unequal to the current config.
                if (result == true && clonedConfig != device.Config)
                {
                    device.UpdateConfig(clonedConfig);
                }
            }
            catch
            {
            }
        }

        public override bool CanConfigureDeviceSettings => base.CanConfigureDeviceSettings;
    }
}
