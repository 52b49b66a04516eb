/*
 * Device view model for the Arado plow. It supplies two status pages: the stream transport view
 * set to line encoding, and the data source view. It opens the configuration dialog through a
 * Caliburn.Micro coroutine that shows ConfigureViewModel as a screen.
 */
using ElleVo.Common.ViewModel;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Windows;
using ElleVo.Framework.Results;
using ElleVo.IODevice.ViewModels;
using System;

namespace ElleVo.IO.Rov.Arado.ViewModels
{
    internal class MainViewModel : DeviceViewModel
    {
        private readonly AradoDevice device;

        public MainViewModel(AradoDevice item) : base(item)
        {
            device = item;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(device.IoStrategy.DataTransport)
                {
                    DataEncoding = DataEncoding.Line
                },
                new DataSourceExViewModel(device.DataSource)
            };
        }

        public override void ConfigureDeviceSettings()
        {
            try
            {
                // ShowConfigDialog is a lazy iterator, so ConfigureViewModel is not built until
                // BeginExecute pulls from it. Any exception thrown while starting the coroutine is
                // caught and discarded here.
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                {
                    Coroutine.BeginExecute(enumerator);
                }
            }
            catch (Exception)
            {
            }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var viewModel = new ConfigureViewModel(device);
            // The settings dictionary hides the dialog from the taskbar and sets the application's
            // main window as its owner.
            yield return new ShowScreenResult<ConfigureViewModel>(viewModel, null, new Dictionary<string, object>
            {
                {"ShowInTaskbar", false},
                {"Owner", Application.Current.MainWindow}
            });
        }
    }
}
