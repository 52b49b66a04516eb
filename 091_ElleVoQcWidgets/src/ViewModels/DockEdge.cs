/*
 * Positions where a chart legend can be docked, inside or outside.
 */
namespace ElleVo.QcWidgets.ViewModels;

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
