/*
 * Defines the contract for a map layer. It carries a visible scale range, a name, bounds, a
 * visibility flag and a spatial reference id. It also covers rendering at a given scale and
 * returning the selectable visuals found at a point.
 */
using ElleVo.Maps;
using System.Collections.Generic;
using System.Windows;

namespace ElleVo.Gis.Core
{
    public interface ILayer
    {
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
        string LayerName { get; set; }
        Rect Bounds { get; }
        bool Visible { get; set; }
        int SRID { get; }
        void Render(double scale);
        IEnumerable<ISelectable> GetVisual(Point point);
    }
}
