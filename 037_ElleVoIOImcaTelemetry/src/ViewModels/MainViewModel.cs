/*
 * Device view model for an ImcaTelemetry instance. It supplies two status pages, the data
 * transport first and then the data source, and opens the configuration dialog as a Caliburn.Micro
 * coroutine. That coroutine yields a single result, which shows a ConfigureImcaTelemetryViewModel
 * window.
 */
namespace ElleVo.IO.ImcaTelemetry.ViewModels
{
    using System.Collections.Generic;
    using Framework.Results;
    using IODevice.ViewModels;
    using NavViewCore.Observations.ViewModels;
    using IODevice.IO.ViewModels;
    using Common.ViewModel;
    using Caliburn.Micro;

    internal class MainViewModel : DeviceViewModel
    {
        private readonly ImcaTelemetry imcaTelemetry;

        public MainViewModel(ImcaTelemetry imcaTelemetry) : base(imcaTelemetry)
        {
            this.imcaTelemetry = imcaTelemetry;
        }

        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {           
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(imcaTelemetry.IoStrategy.DataTransport),
                new DataSourceViewModel(imcaTelemetry.DataSource)
            };
        }

        /// <summary>
        /// Shows the configuration window.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            // Any exception from starting the coroutine is discarded, so a failure just means no
            // dialog appears.
            try
            {
                using (var enumerator = ShowConfigDialog().GetEnumerator())
                { Coroutine.BeginExecute(enumerator); }
            }
            catch { }
        }

        private IEnumerable<IResult> ShowConfigDialog()
        {
            var vm = new ConfigureImcaTelemetryViewModel(imcaTelemetry);
            // Window settings keep the dialog out of the taskbar and make the application's main
            // window its owner.
            yield return new ShowScreenResult<ConfigureImcaTelemetryViewModel>(vm, null, new Dictionary<string, object> { 
                { "ShowInTaskbar", false }, 
                { "Owner", System.Windows.Application.Current.MainWindow } 
            });
        }
    }
}
