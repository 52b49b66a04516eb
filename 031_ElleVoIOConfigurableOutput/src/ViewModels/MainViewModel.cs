/*
 * Device view model for the configurable output, supplying its status pages and opening the output
 * configuration dialog.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Common.View;
using ElleVo.IO.ConfigurableOutput.Views;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        private ConfigurableOutput configurableOutput;

        public MainViewModel(ConfigurableOutput configurableOutput)
            : base(configurableOutput)
        {
            this.configurableOutput = configurableOutput;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Builds two status pages. The first gets the IoStrategy's data transport cast to
            // AsciiDataTransport, which yields null for any other transport type, and the second
            // shows the data source.
            return new RealTimeViewModelBase[] { new AsciiDataTransportViewModel(configurableOutput.IoStrategy.DataTransport as AsciiDataTransport),
                        new DataSourceViewModel(configurableOutput.DataSource) };
        }
        public override void ConfigureDeviceSettings()
        {
            ConfigureOutputViewModel configureOutputViewModel = new ConfigureOutputViewModel(configurableOutput);
            WindowView window = new WindowView()
            {
                Title = "Configure Output",
                Content = new ConfigureOutputView(),
                DataContext = configureOutputViewModel,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize
            };
            // ShowDialog blocks until the modal window, owned by the main window, is closed, and
            // only then is the configuration view model disposed.
            window.ShowDialog();
            configureOutputViewModel.Dispose();
        }
    }
}
