/*
 * Provides the device's main view: a status page showing the raw transport stream and the
 * data-source tree, and a modal dialog that edits the decode settings through ConfigureViewModel.
 */
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IO.SubBottom.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.IO.SubBottom.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private readonly SubBottom driver;

        public MainViewModel(SubBottom driver) : base(driver)
        {
            this.driver = driver;
        }

        //Creates the Status Page
        protected override IList<Common.ViewModel.RealTimeViewModelBase> CreateStatusPageModels()
        {
            var format = DataEncoding.Binary;
            // A Bathy2000 strategy makes the stream view show text; without one it stays binary.
            if (driver.DecodeStrategy is Bathy2000DecodeStrategy)
            {
                format = DataEncoding.Text;
            }

            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(driver.IoStrategy.DataTransport){DataEncoding = format},
                new DataSourceViewModel(driver.DataSource)
            };
        }
        public override void ConfigureDeviceSettings()
        {
            var viewModel = new ConfigureViewModel(driver);
            var windowView = new WindowView();
            windowView.Title = "Configure Device";
            windowView.Content = new Views.ConfigureView();
            windowView.DataContext = viewModel;
            windowView.Owner = Application.Current.MainWindow;
            windowView.WindowStyle = WindowStyle.SingleBorderWindow;
            // Changes are applied only when the dialog returns true; a false or null result
            // discards them, and the view model is disposed in every case.
            bool? result = windowView.ShowDialog();
            if (result == true)
            {
                viewModel.SaveChanges();
            }
            viewModel.Dispose();
        }
    }
}
