/*
 * Pairs a map point with its drag handle and a sequential Id from a static counter; UpdatePosition
 * moves the point and redraws the handle, which must already be set.
 */
using System.Windows;

namespace ElleVo.Maps.Tools;

internal class PointEx
{
    private static int nextId;

    public PointEx(Point point)
    {
        Id = nextId++;
        Point = point;
    }

    public int Id { get; }
    public Point Point { get; private set; }
    public Handle Handle { get; set; }

    public void UpdatePosition(Point point)
    {
        Point = point;
        Handle.Origin = point;
        Handle.ClearDelta();
        Handle.Render();
    }
}
