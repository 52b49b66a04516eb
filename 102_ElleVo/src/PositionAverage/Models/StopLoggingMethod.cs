namespace ElleVo.PositionAverage.Models
{
    /// <summary>
    /// Why a logging session was stopped.
    /// </summary>
    public enum StopLoggingMethod
    {
        UserExplicit,
        StopAllStationsForReduction
    }
}
