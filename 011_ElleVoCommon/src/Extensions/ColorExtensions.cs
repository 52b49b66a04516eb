using System;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Colours as text: "#AARRGGBB" when written; "#AARRGGBB", "#RRGGBB" or a colour name when read.
    /// </summary>
    public static partial class ColorExtensions
    {
        public static string ToColorString(this Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// The colour the text names; Colors.Transparent when it names none.
        /// </summary>
        public static Color FromColorString(this string text)
        {
            return FromColorString(text, Colors.Transparent);
        }

        /// <summary>
        /// The colour the text names, or defaultColor when the text is empty or names none.
        /// </summary>
        public static Color FromColorString(this string text, Color defaultColor)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultColor;
            }

            try
            {
                return ColorConverter.ConvertFromString(text.Trim()) is Color color ? color : defaultColor;
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException)
            {
                return defaultColor;
            }
        }

        /// <summary>
        /// The colour in the attribute's text, or defaultColor when the attribute is missing.
        /// </summary>
        public static Color FromColorString(this XAttribute attribute, Color defaultColor)
        {
            return FromColorString(attribute?.Value, defaultColor);
        }

        /// <summary>
        /// The colour in the element's text, or defaultColor when the element is missing.
        /// </summary>
        public static Color FromColorString(this XElement element, Color defaultColor)
        {
            return FromColorString(element?.Value, defaultColor);
        }
    }
}
