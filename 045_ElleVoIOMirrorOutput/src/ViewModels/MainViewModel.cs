/*
 * View model for the mirror device's main page. It adds one status page that shows the output
 * transport's traffic as ASCII, and it opens the configuration dialog as a Caliburn.Micro
 * coroutine.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using ElleVo.Common.ViewModel;
using ElleVo.Framework.Results;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.MirrorOutput.ViewModels
{
    class MainViewModel : DeviceViewModel
    {
        private readonly MirrorOutput mirrorOutput;

        public MainViewModel(MirrorOutput item) : base(item)
        {
            mirrorOutput = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // The status page watches the outgoing DataTransport, which carries the data written
            // by OnRawDataReceived.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(mirrorOutput.IoStrategy.DataTransport) { DataEncoding = DataEncoding.ASCII },
            };
        }

        /// <summary>
        /// Opens the configuration dialog of the mirror output.
        /// </summary>
         public override void ConfigureDeviceSettings()
        {
            try
            {
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                {
                    // ShowConfigDialog yields a single result, so the coroutine only shows the
                    // dialog; applying or dropping changes is left to ConfigureViewModel's Ok and
                    // Cancel.
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows a dialog where user can configure mirror output source.
        /// </summary>
        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(mirrorOutput);

            // The dialog is kept out of the taskbar and owned by the main window, so it stays on
            // top of that window.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null, new Dictionary<string, object>
            {
                {
                    "ShowInTaskbar", false
                },
                {
                    "Owner", Application.Current.MainWindow
                }
            });
        }
    }
}
