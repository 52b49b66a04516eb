// Stand-in for Infragistics: the chart enumerations the parts set.
namespace Infragistics.Controls.Charts;

public enum MarkerType
{
    Unset,
    None,
}

public enum UnknownValuePlotting
{
    LinearInterpolate,
    DontPlot
}

public enum TrendLineType
{
    None,
}
