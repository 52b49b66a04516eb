namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// Ordered by severity, so levels compare numerically: Ok 0, Warning 1, Error 2.
    /// </summary>
    public enum AlarmLevel
    {
        Ok,
        Warning,
        Error,

        // The names the alarm module also gives the levels.
        None = Ok,
        Normal = Ok,
        kWarning = Warning,
        kError = Error
    }
}
