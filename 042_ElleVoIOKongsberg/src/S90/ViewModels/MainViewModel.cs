/*
 * Provides the S90 device's view model. It has two live status pages, one for the stream transport
 * and one for the data source tree. It also has a settings dialog that saves the device when
 * confirmed.
 */
using System.Collections.Generic;
using System.Windows;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Kongsberg.S90.Models;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.S90.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly S90Device device;

        public MainViewModel(S90Device device) : base(device)
        {
            this.device = device;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            var result = new RealTimeViewModelBase[]
                             {
                                 new StreamDataTransportViewModel(device.IoStrategy.DataTransport),
                                 new DataSourceViewModel(device.DataSource)
                             };
            return result;
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var view = new Common.View.WindowView();
                var window = (Window) view;
                window.Owner = Application.Current.MainWindow;
                // ShowDialog blocks until the modal window closes. Only a true result saves the
                // device; false, null or any exception leaves it unsaved.
                var dialogResult = window.ShowDialog();
                if ((dialogResult != null) && (dialogResult.Value))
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
