namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using ElleVo.Common.ViewModel;
    using ElleVo.Framework;
    using ElleVo.IODevice.IO.ViewModels;
    using ElleVo.IODevice.ViewModels;
    using ElleVo.NavViewCore.Observations.ViewModels;
    using System.Collections.Generic;

    /// <summary>
    /// MainViewModel is the view model for <see cref="MainView" />.
    /// </summary>
    internal class MainViewModel : DeviceViewModel
    {
        /// <summary>
        /// MainViewModel is the view model for <see cref="MainView" />.
        /// </summary>
        /// <param name="profiler">The quavevik profiler.</param>
        public MainViewModel(QuavevikProfiler profiler) : base(profiler)
        {
            QuavevikProfiler = profiler;
        }

        /// <summary>
        /// Gets the quavevik profiler.
        /// </summary>
        /// <value>The quavevik profiler.</value>
        public QuavevikProfiler QuavevikProfiler { get; }

        /// <summary>
        /// Configures the device settings.
        /// </summary>
        public override void ConfigureDeviceSettings()
        {
            // Each call builds a new dialog from the device's current configuration, so no edits
            // from an earlier cancelled dialog carry over.
            DialogHelper.ShowDialog(new ConfigureProfilerViewModel(QuavevikProfiler));
        }

        /// <summary>
        /// Creates the status page models.
        /// </summary>
        /// <returns>IList&lt;RealTimeViewModelBase&gt;.</returns>
        protected override IList<RealTimeViewModelBase> CreateStatusPageModels()
        {
            // Page order follows array order: transport first, then data source, then the live
            // capture chart.
            return new RealTimeViewModelBase[]
            {
                new StreamDataTransportViewModel(QuavevikProfiler.IoStrategy.DataTransport),

                new DataSourceViewModel(QuavevikProfiler.DataSource),

                new ScanCaptureViewModel(QuavevikProfiler)
            };
        }
    }
}
