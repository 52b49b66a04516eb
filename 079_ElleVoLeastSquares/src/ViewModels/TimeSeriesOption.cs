namespace ElleVo.LeastSquares.ViewModels
{
    /// <summary>
    /// The quantity that the chart plots for each observation or iteration.
    /// </summary>
    public enum TimeSeriesOption
    {
        StandardizedResidual,
        Residual,
        StandardDeviation,
        MDB,
        Redundancy,
        QuadraticForm
    }
}
