/*
 * Device view model that supplies two status pages, one showing the IO transport's traffic as
 * ASCII and one showing the device's data source tree, and opens the configuration dialog as a
 * coroutine.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.Lanbedex.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly LanbedexDevice device;

        public MainViewModel(LanbedexDevice item) : base(item)
        {
            device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels() =>
            new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) {DataEncoding = DataEncoding.Ascii},
                new DataSourceExViewModel(device.DataSource)
            };

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // The coroutine is started here and any exception raised while starting it is
                // swallowed; the enumerator is disposed once BeginExecute returns.
                using (IEnumerator<IResult> enumerator = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch { }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(device);
            // Each call builds a fresh ConfigureViewModel, shown without a taskbar entry and owned
            // by the application's main window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null, new Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"Owner", Application.Current.MainWindow}
            });
        }
    }
}
