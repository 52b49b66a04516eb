/*
 * Builds a WPF pen from a brush, a thickness and a scale.
 */
using System.Windows.Media;

namespace ElleVo.Maps
{
    public interface IPenFactory
    {
        Pen CreatePen(SolidColorBrush brush, double thickness, double scale);
    }
}
