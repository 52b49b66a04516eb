/*
 * Base type for CAD items drawn as WPF geometry; GetOffsetPoint moves a point into layer
 * coordinates, so (10, 5) with origin (2, 1) gives (8, 4).
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public abstract class AutoCadEntity
    {
        public abstract Geometry GetGeometry(Point layerOrigin);
        public SolidColorBrush Brush { get; set; }

        public Brush Fill { get; set; }

        public Rect Bounds { get; set; }

        public static Point GetOffsetPoint(Point point, Point layerOrigin)
        {
            return new Point(point.X - layerOrigin.X, point.Y - layerOrigin.Y);
        }
    }
}
