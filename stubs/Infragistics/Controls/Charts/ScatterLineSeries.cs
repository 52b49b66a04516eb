// Stand-in for Infragistics: X/Y points joined by straight lines.
using System.Windows;

namespace Infragistics.Controls.Charts;

public class ScatterLineSeries : ScatterBase
{
    /// <summary>
    /// Ignored here; Infragistics uses it to handle gaps at missing points.
    /// </summary>
    public static readonly DependencyProperty UnknownValuePlottingProperty = DependencyProperty.Register(nameof(UnknownValuePlotting), typeof(UnknownValuePlotting), typeof(ScatterLineSeries));

    public UnknownValuePlotting UnknownValuePlotting
    {
        get => (UnknownValuePlotting)GetValue(UnknownValuePlottingProperty);
        set => SetValue(UnknownValuePlottingProperty, value);
    }
}
