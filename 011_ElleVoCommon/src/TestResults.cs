namespace ElleVo.Common
{
    /// <summary>
    /// Outcome of a two-sided statistical test such as Statistics.ChiSquaredSampleVarianceTest.
    /// </summary>
    public enum TestResults
    {
        Passed,
        FailedLow,
        FailedHigh
    }
}
