// Stand-in for Infragistics: XamDock, a panel that lays its children (a chart and its legend) over one another,
// a child with an Edge aligned to that side.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls;

public class XamDock : Grid
{
    public static readonly DependencyProperty EdgeProperty = DependencyProperty.RegisterAttached("Edge", typeof(DockEdge), typeof(XamDock),
        new PropertyMetadata(DockEdge.Central, OnEdgeChanged));

    public static DockEdge GetEdge(DependencyObject target) => (DockEdge)target.GetValue(EdgeProperty);

    public static void SetEdge(DependencyObject target, DockEdge value) => target.SetValue(EdgeProperty, value);

    private static void OnEdgeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement element) return;
        var edge = (DockEdge)e.NewValue;
        // Inside and Outside edges give the same alignment here, so an Outside child lies over the
        // central child, unlike Infragistics, which docks it outside that area.
        element.HorizontalAlignment = edge switch
        {
            DockEdge.InsideLeft or DockEdge.OutsideLeft => HorizontalAlignment.Left,
            DockEdge.InsideRight or DockEdge.OutsideRight => HorizontalAlignment.Right,
            DockEdge.Central => HorizontalAlignment.Stretch,
            _ => HorizontalAlignment.Center
        };
        element.VerticalAlignment = edge switch
        {
            DockEdge.InsideTop or DockEdge.OutsideTop => VerticalAlignment.Top,
            DockEdge.InsideBottom or DockEdge.OutsideBottom => VerticalAlignment.Bottom,
            DockEdge.Central => VerticalAlignment.Stretch,
            _ => VerticalAlignment.Center
        };
    }
}
