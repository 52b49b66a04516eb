/*
 * Device view model for Seapath devices. It shows two status pages, a hex view of the transport
 * stream and the device's data source tree, and hands the settings command to the device.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Kongsberg.Seapath.Models;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Seapath.ViewModels
{
    class MainViewModel : DeviceViewModel
    {
        private readonly SeapathDevice device;

        public MainViewModel(SeapathDevice device) : base(device)
        {
            this.device = device;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) {DataEncoding = DataEncoding.Hex},
                new DataSourceViewModel(device.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            device?.ConfigureDeviceSettings();
        }
    }
}
