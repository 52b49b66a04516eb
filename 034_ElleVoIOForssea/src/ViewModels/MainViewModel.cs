/*
 * Supplies the V-LOC device's UI model, with status pages for its byte-stream transport and its
 * data source. Opening the settings runs a Caliburn coroutine that shows the configuration dialog
 * and then raises the device's configuration-changed notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.IODevice;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Framework.Results;

namespace ElleVo.IO.Forssea.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly VLocDevice device;

        #region Constructors

        public MainViewModel(VLocDevice device)
        : base(device)
        {
            this.device = device;
        }

        #endregion // Constructors


        #region DeviceViewModel Overrides

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // There are two pages, transport statistics first and the data source second.
            return new RealTimeViewModelBase[] {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport),
                new DataSourceViewModel(device.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            // Any exception from starting the dialog is swallowed here, so opening the settings
            // never throws to the caller.
            try
            {
                using (var configCoroutine = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(configCoroutine);
                }
            }
            catch
            {
            }
        }
        #endregion // DeviceViewModel Overrides

        #region Coroutines

        IEnumerable<IResult> ShowConfigDialog()
        {
            // The dialog edits its own copy of the strategy's config, and the strategy changes
            // only when that copy is saved.
            var vm = new VLocConfigViewModel(device.VlocStrategy);
            yield return new ShowScreenResult<VLocConfigViewModel>(vm, null, new Dictionary<string, object> { { "ShowInTaskbar", false }, { "Owner", Application.Current.MainWindow } });
            // This runs when the coroutine resumes after the screen result. It notifies whether or
            // not anything was saved.
            device.NotifyConfigurationChanged();
        }

        #endregion // Coroutines
    }
}
