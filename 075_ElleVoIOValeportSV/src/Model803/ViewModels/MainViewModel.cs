/*
 * Supplies the Model803 device's UI: two status pages, and a settings command that opens
 * ConfigureViewModel as a dialog through a Caliburn.Micro coroutine.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.ViewModels;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ValeportSV.Model803.ViewModels
{
    class MainViewModel :
        DeviceViewModel
    {
        readonly Model803Device device;

        public MainViewModel(Model803Device item)
            : base(item)
        {
            device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The transport page shows the raw stream as ASCII text; the second page shows the
            // device's data source.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport) { DataEncoding = IODevice.IO.ViewModels.DataEncoding.Ascii},
                new DataSourceExViewModel(device.DataSource)
           };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // ShowConfigDialog is an iterator, so none of its body runs until the coroutine
                // starts enumerating it.
                using (IEnumerator<IResult> enumerator = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch
            {
            }
        }

        IEnumerable<IResult> ShowConfigDialog()
        {
            var viewmodel = new ConfigureViewModel(device);

            // The dialog is kept out of the taskbar and is owned by the application's main window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewmodel,  null, new Dictionary<string, object>()
            {
                { "ShowInTaskbar", false },
                { "Owner", Application.Current.MainWindow }
            });
        }
    }
}
