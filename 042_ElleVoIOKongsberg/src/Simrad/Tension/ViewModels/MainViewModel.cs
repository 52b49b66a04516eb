/*
 * Device view for the tension device: its status page shows the stream transport traffic decoded
 * as ASCII, and the configure command is passed on to the device itself.
 */
using System.Collections.Generic;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Kongsberg.Simrad.Tension.Models;

namespace ElleVo.IO.Kongsberg.Simrad.Tension.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly SimradTension _device;

        public MainViewModel(SimradTension device) : base(device)
        {
            this._device = device;
        }


        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(_device.IoStrategy.DataTransport ) { DataEncoding = DataEncoding.Ascii},
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // Null-conditional, so nothing happens when no device was given.
            _device?.ConfigureDeviceSettings();
        }
    }
}
