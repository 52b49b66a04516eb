/*
 * Device page for the CMR2 ROV. It lists the status pages shown for the device and opens the
 * settings dialog as a Caliburn.Micro coroutine. The coroutine yields a single ShowScreenResult,
 * which shows ConfigureViewModel, and that dialog applies any change through the device.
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

namespace ElleVo.IO.Rov.CMR2.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly CMR2Device device;

        public MainViewModel(CMR2Device item)
            : base(item)
        {
            this.device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Two pages are shown: the raw transport stream, decoded as ASCII text, and the
            // device's data source.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(this.device.IoStrategy.DataTransport) { DataEncoding = DataEncoding.Ascii },
                new DataSourceExViewModel(this.device.DataSource),
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // Any exception thrown while starting the coroutine is caught and ignored, so the call
            // returns without showing the dialog.
            try
            {
                using (IEnumerator<IResult> enumerator = this.ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch
            {
            }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(this.device);

            // The settings dialog is kept off the taskbar and owned by the application's main
            // window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null, new Dictionary<string, object>()
                {
                    { "ShowInTaskbar", false },
                    { "Owner", System.Windows.Application.Current.MainWindow },
                });
        }
    }
}
