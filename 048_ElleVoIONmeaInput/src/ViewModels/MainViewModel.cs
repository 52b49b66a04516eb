/*
 * Supplies the device view for an NMEA input. It provides status pages for the device's ASCII
 * transport and data source. It also opens the configuration wizard as a modal window owned by the
 * application's main window.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ElleVo.Common.ViewModel;
using ElleVo.Common.View;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IO.NmeaInput.Views;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NmeaInput.ViewModels
{
    public class MainViewModel : DeviceViewModel
    {
        #region Private Fields

        private NmeaInput nmeaInput;

        #endregion

        #region Construction

        public MainViewModel(NmeaInput nmeaInput)
          : base(nmeaInput)
        {
            this.nmeaInput = nmeaInput;
        }

        #endregion

        #region DeviceViewModel Implementation

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport is cast with as, so a transport that is not an AsciiDataTransport is
            // passed on as null.
            return new RealTimeViewModelBase[]
              {
                  new StreamDataTransportViewModel(this.nmeaInput.IoStrategy.DataTransport as AsciiDataTransport),
                  new DataSourceViewModel(nmeaInput.DataSource),
              };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                var viewModel = new ConfigWizardViewModel(nmeaInput);
                var view = new WindowView
                {
                    Title = "Configure Device",
                    Content = new ConfigWizardView(),
                    DataContext = viewModel,
                    Owner = Application.Current.MainWindow,
                    ResizeMode = ResizeMode.CanResize,
                    WindowStyle = WindowStyle.SingleBorderWindow,
                };

                // Blocks until the wizard window is closed; saving happens inside the wizard.
                view.ShowDialog();

                // If anything above throws, this line is skipped and the exception is only written
                // to the trace output.
                viewModel.Dispose();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Failed to configure NMEA Input device: {ex.Message}");
            }
        }

        #endregion
    }
}
