/*
 * Defines the contract for line styling: color, thickness and its display unit, dash pattern, and
 * the WPF pen cap and join shapes.
 */
using System.Windows.Media;

namespace ElleVo.Gis.Symbology
{
    interface ILineStyle
    {
        Color LineColor { get; set; }
        double LineThickness { get; set; }
        DisplayUnit LineThicknessUnit { get; set; }
        DashStyleOption LineDashStyle { get; set; }
        PenLineCap LineCap { get; set; }
        PenLineJoin LineJoin { get; set; }
    }
}
