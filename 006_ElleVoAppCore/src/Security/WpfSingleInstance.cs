namespace ElleVo.AppCore
{
    /// <summary>
    /// The program runs once per user session; a relaunch that replaces the running instance says
    /// so on its command line.
    /// </summary>
    public static class WpfSingleInstance
    {
        /// <summary>
        /// The switch a restarting instance passes (NavViewArguments.isRestarting), so that it does
        /// not give way to the instance that is closing.
        /// </summary>
        public const string RestartingFlag = "/isRestarting";
    }
}
