namespace ElleVo.NavView.Settings
{
    /// <summary>
    /// The project and station the program opens at its next start.
    /// </summary>
    public class GeneralSettings
    {
        /// <summary>
        /// A bare project name for a project under the default root directory, otherwise the full
        /// path of the project folder.
        /// </summary>
        public string CurrentProject { get; set; }

        public string StationName { get; set; }
    }
}
