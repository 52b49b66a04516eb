using System.Windows.Media;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    /// <summary>
    /// Brush helpers for reading map entity settings back from XML.
    /// </summary>
    internal static class BrushExtensions
    {
        /// <summary>
        /// A frozen solid brush of the colour the text names ("#AARRGGBB" as ToBrushString
        /// writes it, or a colour name); null when the text names no colour.
        /// </summary>
        public static SolidColorBrush FromBrushString(string text) => ColorExtensions.FromBrushString(text);
    }
}
