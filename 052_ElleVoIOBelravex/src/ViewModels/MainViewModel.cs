/*
 * Supplies the device's UI. The status pages show the raw stream as ASCII and the device's data
 * source tree. The configure command opens ConfigureViewModel as a dialog owned by the main
 * window.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IO.Belravex.Cde.ViewModels;
using ElleVo.IO.Belravex.Lce.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Belravex.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        readonly BelravexDevice device;

        public MainViewModel(BelravexDevice item) : base(item)
        {
            device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport view model receives the transport instance that is current when the
            // pages are built.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport){DataEncoding = DataEncoding.Ascii},
                new DataSourceExViewModel(device.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                {
                    // The coroutine runs the yielded ShowScreenResult, which displays the dialog.
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch { }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(device);
            // These window settings keep the dialog off the taskbar and owned by the main window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel,
                settings: new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false},
                    {"Owner", Application.Current.MainWindow}
                });
        }
    }
}
