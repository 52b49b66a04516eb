// Stand-in for Infragistics: where XamDock places a child (a legend) against its chart.
namespace Infragistics.Controls;

public enum DockEdge
{
    Central,
    InsideBottom,
    InsideLeft,
    InsideRight,
    InsideTop,
    OutsideBottom,
    OutsideLeft,
    OutsideRight,
    OutsideTop
}
