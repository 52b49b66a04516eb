/*
 * Device view model for the WP3 device. It supplies one status page and opens the configuration
 * dialog as a Caliburn.Micro coroutine.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice;
using ElleVo.IODevice.ViewModels;
using ElleVo.IO.Eiva.Wp3.Models;

namespace ElleVo.IO.Eiva.Wp3.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly Wp3Device device;

        public MainViewModel(Wp3Device device) : base(device)
        {
            this.device = device;
        }

        /// <summary>
        /// Returns a single status page bound to the same device.
        /// </summary>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
                       {
                           new StatusViewModel(device)
                       };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // Coroutine.BeginExecute steps through the IResult sequence. Any exception thrown
                // while starting it is swallowed, so a failure to open the dialog leaves no trace.
                using (var e = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(e);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Yields one result that shows the dialog, kept off the taskbar and owned by the
        /// application's main window.
        /// </summary>
        private IEnumerable<IResult> ShowConfigDialog()
        {
            var configViewModel = new ConfigureViewModel(device);

            yield return new ShowScreenResult<ConfigureViewModel>(configViewModel, null,
                new Dictionary<string, object>
                {
                    { "ShowInTaskbar", false },
                    { "Owner", Application.Current.MainWindow }
                });
        }
    }
}
