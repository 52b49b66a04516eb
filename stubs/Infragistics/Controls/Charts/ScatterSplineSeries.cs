// Stand-in for Infragistics: X/Y points joined by a spline.
using System.Windows;

namespace Infragistics.Controls.Charts;

public class ScatterSplineSeries : ScatterBase
{
    /// <summary>
    /// Ignored here; Infragistics shapes the spline with it.
    /// </summary>
    public static readonly DependencyProperty StiffnessProperty = DependencyProperty.Register(nameof(Stiffness), typeof(double), typeof(ScatterSplineSeries), new PropertyMetadata(0.5));

    public double Stiffness
    {
        get => (double)GetValue(StiffnessProperty);
        set => SetValue(StiffnessProperty, value);
    }
}
