namespace ElleVo.PositionAverage.Models
{
    public static class PositionFixControl
    {
        /// <summary>
        /// The logging state that a stop leaves behind: any stop ends logging.
        /// </summary>
        public static LoggingStates StateFromReason(StopLoggingMethod reason)
        {
            return LoggingStates.LoggingStopped;
        }
    }
}
