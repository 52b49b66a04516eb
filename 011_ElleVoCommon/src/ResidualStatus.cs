namespace ElleVo.Common
{
    /// <summary>
    /// Outcome of checking one residual; ResidualStatusService gives each its display text.
    /// </summary>
    public enum ResidualStatus
    {
        NotCalculated,
        Ok,
        FailedWTest,
        OutsideMaxRange,
        FailedWAndRange
    }
}
