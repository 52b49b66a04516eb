/*
 * Device view model for the EM device. Its status page list holds one stream-transport view that
 * shows the IO strategy's traffic as binary. ConfigureDeviceSettings only resolves the window
 * manager from the IoC container, swallows any failure and opens no dialog.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using System.Windows;
using ElleVo.IO.Kongsberg.Em.Models;

namespace ElleVo.IO.Kongsberg.Em.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly EmDevice emDevice;

        public MainViewModel(EmDevice item)
            : base(item)
        {
            emDevice = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // DataTransport is read when the pages are built, so the view binds to the transport
            // the IO strategy holds at that moment.
            return new RealTimeViewModelBase[] {
                new StreamDataTransportViewModel(emDevice.IoStrategy.DataTransport)
                { DataEncoding = DataEncoding.Binary },
            };
        }

        public override void ConfigureDeviceSettings() {
            try {
                IoC.Get<IWindowManager>();
            }
            catch (System.Exception) {
            }

        }

        public override bool CanConfigureDeviceSettings
        {
            get
            {
                return base.CanConfigureDeviceSettings;
            }
        }
    }
}
