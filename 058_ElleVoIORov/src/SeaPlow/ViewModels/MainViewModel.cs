/*
 * Device view model for the SeaPlow plow. It supplies two status pages, one showing raw transport
 * traffic as ASCII and one for the device's data source. It also opens the configuration dialog as
 * a Caliburn.Micro coroutine owned by the main window.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.SeaPlow.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly SeaPlowDevice device;

        public MainViewModel(SeaPlowDevice item)
            : base(item)
        {
            device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Ascii },
                new DataSourceExViewModel(device.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                {
                    // Any exception raised while starting the dialog is swallowed, so a failure
                    // leaves no dialog and reports no error.
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch
            {
                // ignore
            }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(device);
            // Null is passed as the context. The window is kept off the taskbar and owned by the
            // application's main window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null,
                new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false},
                    {"Owner", Application.Current.MainWindow}
                });
        }
    }
}
