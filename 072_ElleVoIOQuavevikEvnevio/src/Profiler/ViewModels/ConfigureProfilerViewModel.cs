namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;
    using System;
    using Caliburn.Micro;

    /// <summary>
    /// ConfigureProfilerViewModel is the view model for <see cref="ConfigureProfilerView" />.
    /// </summary>
    internal class ConfigureProfilerViewModel : Screen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureProfilerViewModel"/> class.
        /// </summary>
        /// <param name="quavevikProfiler"></param>
        public ConfigureProfilerViewModel(QuavevikProfiler quavevikProfiler)
        {
            QuavevikProfiler = quavevikProfiler;
            // The dialog edits a copy built from the live configuration, so Cancel leaves the
            // device untouched and only Ok pushes the edits.
            Config = new QuavevikProfilerConfiguration(quavevikProfiler.QuavevikProfilerDataSentenceStrategy.Config);
            // Both head view models wrap the copied configuration's heads, so edits made through
            // them are discarded on Cancel as well.
            MasterConfig = new ProfilerHeadConfigViewModel(Config.Master);
            SlaveConfig = new ProfilerHeadConfigViewModel(Config.Slave);
        }
        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public QuavevikProfiler QuavevikProfiler { get; }
        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public QuavevikProfilerConfiguration Config { get; private set; }

        public ProfilerHeadConfigViewModel MasterConfig { get; set; }
        public ProfilerHeadConfigViewModel SlaveConfig { get; set; }
        public string Latency
        {
            get => Config.Latency.ToAgeSecondsString();
            set
            {
                // Text that does not parse yields null and the setter then ignores it, leaving the
                // previous latency in place.
                var latency = value.ParseStringToTimeSpan();
                if (latency != null && latency != (Config.Latency))
                {
                    // Latency is held to the range zero to three seconds; for example, an input of
                    // 5 s is stored as 3 s and -1 s is stored as zero.
                    Config.Latency = (latency.Value).Clamp(TimeSpan.Zero, TimeSpan.FromSeconds(3));
                    NotifyOfPropertyChange(nameof(Latency));
                }
            }
        }

        /// <summary>
        /// Applies the configuration and closes this instance.
        /// </summary>
        public void Ok()
        {
            // The configuration is applied before closing so the device is already using the new
            // settings when the dialog result is returned.
            QuavevikProfiler.UpdateConfig(Config);
            TryClose(true);
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void Cancel()
        {
            TryClose(false);
        }
    }
}
