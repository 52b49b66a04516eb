namespace ElleVo.Common.Charts.Behaviors
{
    // Fundamental chart types taken from infragistics.

    public enum SeriesType
    {
        /// <summary>
        /// Members are numbered from 0 in this order, so inserting one shifts all later values.
        /// </summary>
        LineSeries,
        ColumnSeries,
        ScatterSeries,
        ScatterLineSeries,
        ScatterSplineSeries,
        BubbleSeries,
        TimeSeries,
        PolarLineSeries,
        PolarScatterSeries,
        PolarSplineSeries,
        PolarAreaSeries,
        PolarSplineAreaSeries,
        HighDensityScatterSeries,
        BarSeries
    }
}
