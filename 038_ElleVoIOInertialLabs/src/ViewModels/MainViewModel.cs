/*
 * Main device view for the MRU: it builds status pages for the transport and the data source, and
 * opens the configuration dialog as a Caliburn.Micro coroutine.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.InertialLabs.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly InertialLabsMru inertialLabsMru;

        public MainViewModel(InertialLabsMru item) : base(item)
        {
            this.inertialLabsMru = item;

        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(inertialLabsMru.IoStrategy.DataTransport)
                {
                    DataEncoding = DataEncoding.Hex
                },
                new DataSourceExViewModel(inertialLabsMru.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // The coroutine is started without a completion callback; any exception while
                // starting it is caught and ignored.
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(enumerator, null, null);
                }
            }
            catch
            {
              return;
            }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
                var vm = new ConfigureViewModel(inertialLabsMru);
                // The dialog is owned by the main window and kept off the taskbar.
                yield return new ShowScreenResult<ConfigureViewModel>(vm, settings: new Dictionary<string, object>
                    { { "ShowInTaskbar", false },
                        { "Owner", Application.Current.MainWindow } });
        }
    }
}
