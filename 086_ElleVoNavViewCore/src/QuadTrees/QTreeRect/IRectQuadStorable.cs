/*
 * Lets a rectangle quadtree store any item exposing a WPF Rect.
 */
using System.Windows;

namespace ElleVo.NavViewCore.QuadTrees.QTreeRect
{
    public interface IRectQuadStorable
    {
        Rect Rect { get; }
    }
}
