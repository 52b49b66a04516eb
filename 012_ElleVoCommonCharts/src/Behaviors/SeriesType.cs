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
        BarSeries,

        // Further names that the modules give the same series types.
        Scatter = ScatterSeries,
        SeriesScatter = ScatterSeries,
        SeriesScatterLine = ScatterLineSeries,
        SeriesPolarLine = PolarLineSeries,
        PolarScatter = PolarScatterSeries,
        HighDensity = HighDensityScatterSeries,

        /// <summary>
        /// Polar points joined by lines, with markers.
        /// </summary>
        SeriesPolarScatterLine = BarSeries + 1,

        /// <summary>
        /// Points joined by lines against a time axis.
        /// </summary>
        SeriesTimeScatterLine
    }
}
