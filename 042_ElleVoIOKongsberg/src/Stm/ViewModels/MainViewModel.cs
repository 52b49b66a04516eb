/*
 * Device view for the STM device. Its status pages show the raw stream transport and the device's
 * data source, and configuring opens a modal settings window.
 */
using System.Collections.Generic;
using System.Windows;

using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Kongsberg.Stm.Models;
using ElleVo.Common.View;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Stm.ViewModels
{
    class MainViewModel : DeviceViewModel
    {
        private readonly StmDevice device;

        public MainViewModel(StmDevice device) : base(device)
        {
            this.device = device;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport),
                new DataSourceViewModel(device.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // Any exception, including one from a missing Application.Current, is ignored, and
            // nothing is saved.
            try
            {
                Window window = new WindowView();
                window.Owner = Application.Current!.MainWindow;
                // The window is owned by the application's main window, and the device is saved
                // only when the dialog returns true, not on false or null.
                bool? result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    device.Save();
                }
            }
            catch
            {
            }
        }
    }
}
