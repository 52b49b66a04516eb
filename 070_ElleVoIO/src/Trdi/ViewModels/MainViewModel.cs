/*
 * Presents the driver to the device UI: it supplies two status pages, one showing the raw
 * transport stream and one the data source, and opens a modal dialog that edits the driver's
 * settings.
 */
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Trdi.Models;
using ElleVo.IO.Trdi.Views;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Collections.Generic;
using System.Windows;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IO.Trdi.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private TRdiPD4Driver trdiDriver;

        public MainViewModel(TRdiPD4Driver trdiDriver) : base(trdiDriver)
        {
            this.trdiDriver = trdiDriver;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels() => new RealTimeViewModelBase[]
        {
            new StreamDataTransportViewModel(trdiDriver.IoStrategy.DataTransport)
            {
                // ASCII ensemble decoding gets ASCII display of the stream; every other decode
                // strategy shows it as hex.
                DataEncoding = trdiDriver.TRdiDecodeStrategy is AsciiEnsembleStrategy ? DataEncoding.Ascii : DataEncoding.Hex
            },
            new DataSourceViewModel(this.trdiDriver.DataSource)
        };

        public override void ConfigureDeviceSettings()
        {
            var viewModel = new ConfigureViewModel(this.trdiDriver);
            var dialog = new WindowView
            {
                Title = "Configure Device",
                Content = new ConfigureView(),
                DataContext = viewModel,
                Owner = Application.Current.MainWindow, 
                WindowStyle = WindowStyle.SingleBorderWindow
            };
        
            // A null dialog result counts as false, so edits are saved only when the dialog closes
            // with a true result.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                viewModel.SaveChanges();
            }

            // Disposed on both paths, after saving when the dialog was accepted.
            viewModel.Dispose();
        }
    }
}
