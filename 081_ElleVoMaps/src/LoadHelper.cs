/*
 * Pairs an object with a Helpers instance, and picks a label or stroke brush that contrasts with
 * the map background.
 */
using System.Windows;

namespace ElleVo.Maps
{
    public class LoadHelper
    {
        public object o;
        public Helpers helper;

        public LoadHelper(object o, Helpers helper)
        {
            this.o = o;
            this.helper = helper;
        }
    }
    public static class InteractionExtensions
    {
        /// <summary>
        /// Luminance uses linear scRGB channels weighted most towards green; e.g. scRGB (0.2, 0.2,
        /// 0.2) gives 0.2, so white is returned. Gray is returned when there is no background
        /// brush.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush GetContrastingBrush(this Map map)
        {
            var color = map.ViewportBackground;
            if (color != null)
            {
                // W3C recommends 0.5 as black and white threshold
                var Lum = 0.2126 * color.Color.ScR + 0.7152 * color.Color.ScG + 0.0722 * color.Color.ScB;

                return (Lum < 0.5) ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Black;
            }
            
            return System.Windows.Media.Brushes.Gray;
        }
    }
}
