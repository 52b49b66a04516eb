using System;

namespace ElleVo.PositionAverage.Models
{
    public static class PositionFixControl
    {
        /// <summary>Time between logged fixes unless a configuration sets another.</summary>
        public static readonly TimeSpan DefaultLoggingInterval = TimeSpan.FromSeconds(1);

        /// <summary>Number of fixes logged unless a configuration sets another.</summary>
        public const int DefaultNumberOfFixesToLog = 50;

        /// <summary>
        /// The logging state that a stop leaves behind: any stop ends logging.
        /// </summary>
        public static LoggingStates StateFromReason(StopLoggingMethod reason)
        {
            return LoggingStates.LoggingStopped;
        }
    }
}
