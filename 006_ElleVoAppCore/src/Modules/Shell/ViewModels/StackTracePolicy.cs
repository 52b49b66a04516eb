namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    /// <summary>
    /// How much of a stack trace to show, when displaying exceptions
    /// </summary>
    public enum StackTracePolicy
    {
        /// <summary>
        /// Zero is the default, so an unset policy shows stack traces only when debugging or
        /// running locally.
        /// </summary>
        OnlyWhenDebuggingOrRunningLocally = 0,
        Always = 1,
        Never = 2
    }
}
