namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Specifies the algorithm used to calculate the points of a trend line.
    /// </summary>
    public enum TrendLineTypeCommon
    {
        /// <summary>
        /// No trendline
        /// </summary>
        None,

        /// <summary>
        /// Linear fit
        /// </summary>
        LinearFit,

        /// <summary>
        /// Quadratic fit
        /// </summary>
        QuadraticFit,

        /// <summary>
        /// Cubic fit
        /// </summary>
        CubicFit,

        /// <summary>
        /// Quartic fit
        /// </summary>
        QuarticFit,

        /// <summary>
        /// Quintic fit
        /// </summary>
        QuinticFit,

        /// <summary>
        /// Logarithmic fit
        /// </summary>
        LogarithmicFit,

        /// <summary>
        /// Exponential fit
        /// </summary>
        ExponentialFit,

        /// <summary>
        /// Power law fit
        /// </summary>
        PowerLawFit,

        /// <summary>
        /// Simple average
        /// </summary>
        SimpleAverage,

        /// <summary>
        /// Exponential average
        /// </summary>
        ExponentialAverage,

        /// <summary>
        /// Modified average
        /// </summary>
        ModifiedAverage,

        /// <summary>
        /// Cumulative average
        /// </summary>
        CumulativeAverage,

        /// <summary>
        /// Weighted average
        /// </summary>
        WeightedAverage
    }
}
