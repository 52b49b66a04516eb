using ElleVo.Common.View;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.IO.TrdiPD6.ViewModels
{
    /// <summary>
    /// Represents main view model for this TRDI PD6 Ethernet I/O device.
    /// </summary>
    public class MainViewModel : DeviceViewModel
    {
        // reference to the actual device
        private TrdiPD6 trdiPD6;

        /// <summary>
        /// Instantiates a new instance of the MainViewModel class.
        /// </summary>
        /// <param name="trdiPD6">The TRDI PD6 Ethernet device to run.</param>
        public MainViewModel(TrdiPD6 trdiPD6)
            : base(trdiPD6)
        {
            // A typed copy is kept because the base holds the device only in its general form.
            this.trdiPD6 = trdiPD6;
        }

        /// <summary>
        /// When implemented, creates the real-time view models for this device.
        /// </summary>
        /// <returns>A list of real-time view model instances.</returns>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is cast with "as", so a transport that is not an AsciiDataTransport
            // reaches the status page as null.
            return new RealTimeViewModelBase[]
            {
                new AsciiDataTransportViewModel(this.trdiPD6.IoStrategy.DataTransport as AsciiDataTransport),
                new DataSourceViewModel(this.trdiPD6.DataSource)
            };
        }

        /// <summary>
        /// When overriden in the derived class, configures the device's settings.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            // get the view model for this view
            ConfigureViewModel viewModel = new ConfigureViewModel(trdiPD6);

            // create a window and show it, if the dialog result is true, then save any
            // device settings changes
            WindowView windowView = new WindowView()
            {
                Title = "Configure DVL",
                Content = new Views.ConfigureView(),
                DataContext = viewModel,
                Owner = Application.Current.MainWindow,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            // ShowDialog returns a nullable bool; closing the window without OK yields false or
            // null, and either way nothing is saved.
            var result = windowView.ShowDialog();
            if (result == true)
                viewModel.SaveChanges();

            // dispose of the ViewModel upon exit
            viewModel.Dispose();
        }

    }
}
