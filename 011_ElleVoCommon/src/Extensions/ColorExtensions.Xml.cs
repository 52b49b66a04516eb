using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Common.Extensions;

public static partial class ColorExtensions
{
    /// <summary>
    /// An element of the given name holding the colour as "#AARRGGBB"; FromXElement reads it back.
    /// </summary>
    public static XElement ToXElement(this Color color, XName name)
    {
        return new XElement(name, color.ToColorString());
    }

    /// <summary>
    /// The colour that ToXElement wrote, or defaultColor when the element is missing or holds no
    /// colour.
    /// </summary>
    public static Color FromXElement(this XElement element, Color defaultColor)
    {
        return element.FromColorString(defaultColor);
    }

    /// <summary>
    /// The colour of a solid brush as "#AARRGGBB"; other brushes and null give an empty text.
    /// </summary>
    public static string ToBrushString(this Brush brush)
    {
        return brush is SolidColorBrush solid ? solid.Color.ToColorString() : string.Empty;
    }

    /// <summary>
    /// A frozen solid brush of the colour that the text names (as written by ToBrushString);
    /// null when the text names no colour.
    /// </summary>
    public static SolidColorBrush FromBrushString(this string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        Color color;
        try
        {
            if (!(ColorConverter.ConvertFromString(text.Trim()) is Color converted))
                return null;
            color = converted;
        }
        catch (System.Exception ex) when (ex is System.FormatException || ex is System.NotSupportedException)
        {
            return null;
        }

        var brush = new SolidColorBrush(color);
        brush.Freeze();
        return brush;
    }
}
