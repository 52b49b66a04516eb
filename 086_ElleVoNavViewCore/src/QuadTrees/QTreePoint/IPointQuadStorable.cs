/*
 * Lets a point quadtree store any item that exposes a WPF Point.
 */
using System.Windows;

namespace ElleVo.NavViewCore.QuadTrees.QTreePoint
{
    public interface IPointQuadStorable
    {
        Point Point { get; }
    }
}
