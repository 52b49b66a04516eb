/*
 * Main view model for the Ping device. It has two status pages, one showing the raw data transport
 * in hex and one showing the device's data source tree, and a settings command that opens the
 * device's configure dialog.
 */
using System.Collections.Generic;

using ElleVo.Common.ViewModel;
using ElleVo.IO.Kongsberg.Simrad.Ping.Models;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly PingDevice _device;

        public MainViewModel(PingDevice device)
            : base(device)
        {
            _device = device;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new IODevice.IO.ViewModels.
                    StreamDataTransportViewModel(_device.IoStrategy.DataTransport)
                        {DataEncoding = IODevice.IO.ViewModels.DataEncoding.Hex},
                new NavViewCore.Observations.ViewModels.DataSourceViewModel(_device.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // The null-conditional call does nothing when no device was given.
            _device?.ConfigureDeviceSettings();
        }
    }
}
