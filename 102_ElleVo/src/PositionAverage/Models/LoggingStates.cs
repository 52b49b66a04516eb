namespace ElleVo.PositionAverage.Models
{
    /// <summary>
    /// State of a logging session. None is the state before any logging has started.
    /// </summary>
    public enum LoggingStates
    {
        None,
        Running,
        Logging,
        LoggingStopped
    }

    /// <summary>
    /// Why a logging session was stopped.
    /// </summary>
    public enum StopLoggingMethod
    {
        UserExplicit,
        StopAllStationsForReduction
    }
}
