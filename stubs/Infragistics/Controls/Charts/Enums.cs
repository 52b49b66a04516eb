// Stand-in for Infragistics: the chart enumerations the parts set.
namespace Infragistics.Controls.Charts;

public enum MarkerType
{
    Unset,
    None,
    Automatic,
    Circle,
    Triangle,
    Pyramid,
    Square,
    Diamond,
    Pentagon,
    Hexagon,
    Tetragram,
    Pentagram,
    Hexagram
}

public enum UnknownValuePlotting
{
    LinearInterpolate,
    DontPlot
}

public enum TrendLineType
{
    None,
    LinearFit,
    QuadraticFit,
    CubicFit,
    QuarticFit,
    QuinticFit,
    LogarithmicFit,
    ExponentialFit,
    PowerLawFit,
    SimpleAverage,
    ExponentialAverage,
    ModifiedAverage,
    CumulativeAverage,
    WeightedAverage
}
