/*
 * Exported through MEF as the device view model for a NortekNmea device. It supplies two status
 * pages, one for the ASCII data transport and one for the data source tree, and opens a modal
 * configuration window whose result decides whether the device is saved.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Common;
using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IO.NortekNmea.Views;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Windows;

namespace ElleVo.IO.NortekNmea.ViewModels
{
    [Export("DeviceViewModel", typeof(DeviceViewModel))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
    public class MainViewModel : DeviceViewModel
    {
        NortekNmea nortekNmea;

		public MainViewModel(NortekNmea nortekNmea) : base(nortekNmea)
		{
            this.nortekNmea = nortekNmea;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The as cast passes null to AsciiDataTransportViewModel when the transport is not an
            // AsciiDataTransport.
            return new RealTimeViewModelBase[]
            {
                new AsciiDataTransportViewModel(nortekNmea.IoStrategy.DataTransport as AsciiDataTransport),
                new DataSourceViewModel(nortekNmea.DataSource)
            };
        }
        public override void ConfigureDeviceSettings()
        {
            var viewModel = new ConfigureNortekNmeaViewModel(nortekNmea);

            var configView = new WindowView()
            {
                Title = "Configure Nortek Nmea",
                Content = new ConfigureNortekNmeaView(),
                DataContext = viewModel,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            var result = configView.ShowDialog();
            // Only a true result persists the device; a null or false result skips
            // nortekNmea.Save.
            if (result != null && (bool)result)
            {
                nortekNmea.Save();
            }

            // The view model is disposed whatever the dialog result.
            viewModel.Dispose();
        }
    }
}
