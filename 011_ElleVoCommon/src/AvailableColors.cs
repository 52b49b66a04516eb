/*
 * Reflects every public static property of the WPF Colors class once into a shared array; All
 * hands that same array instance to every caller.
 */
using System.Reflection;
using System.Windows.Media;

namespace ElleVo.Common
{
	public class AvailableColors
	{
        private static Color[] colors;
        static AvailableColors()
        {
            PropertyInfo[] pi = typeof(Colors).GetProperties();
            colors = new Color[pi.Length];

            for (int i = 0; i < pi.Length; i++)
                colors[i] = (Color)pi[i].GetValue(null, null);
        }
        public static Color[] All { get { return colors; } }
	}
}
