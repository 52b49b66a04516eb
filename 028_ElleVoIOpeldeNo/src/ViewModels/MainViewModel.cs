/*
 * Supplies the device's view model, whose single status page shows the traffic on the laser's
 * stream transport in hex. ConfigureDeviceSettings fetches the window manager inside a try block
 * that swallows any failure, and CanConfigureDeviceSettings defers to the base.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IO._peldeNo.Core;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO._peldeNo.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly UlsLaser ulsLaser;

        public MainViewModel(UlsLaser item) : base(item)
        {
            ulsLaser = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            var res = new List<RealTimeViewModelBase>
            {
                new StreamDataTransportViewModel(ulsLaser.IoStrategy.DataTransport)
                {
                    // Hex suits the binary LAS telegrams, which are parsed straight from the
                    // received bytes.
                    DataEncoding = DataEncoding.Hex,   
                }
            };
            return res;
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var dlg = IoC.Get<IWindowManager>();
            }
            catch (Exception)
            {
            }
        }

        public override bool CanConfigureDeviceSettings => base.CanConfigureDeviceSettings;
    }
}
