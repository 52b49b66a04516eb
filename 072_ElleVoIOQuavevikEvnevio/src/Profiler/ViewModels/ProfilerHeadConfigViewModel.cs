namespace ElleVo.IO.QuavevikEvnevio.Profiler.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Common.Units;

    /// <summary>
    /// ProfilerHeadConfigViewModel is the view model for <see cref="ProfilerHeadConfigView" />.
    /// </summary>
    internal class ProfilerHeadConfigViewModel : Screen
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilerHeadConfigViewModel"/> class.
        /// </summary>
        /// <param name="config"></param>
        public ProfilerHeadConfigViewModel(ProfilerHeadConfiguration config)
        {
            // The configuration is held by reference, so edits made through this view model change
            // the object it was given.
            Config = config;
        }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public ProfilerHeadConfiguration Config { get; }
    }
}
