/*
 * Converts AutoCAD colours and text-style ids into WPF media types. ToMediaColor and
 * ToNullableMediaColor use the same mapping and differ only in what they return for unmapped
 * colour methods. ToMediaBrush builds on ToMediaColor and reuses brushes from a static cache.
 * ToTypeface picks a typeface from a caller-supplied list of text styles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.AutoCAD.Colors;
using Color = System.Windows.Media.Color;


namespace ElleVo.AutoCAD;

internal static class AutoCADExtensions
{
    #region Color

    /// <summary>
    /// Static cache filled by ToMediaBrush, so a brush made for a colour is reused on every later
    /// call with an equal key.
    /// </summary>
    private static readonly Dictionary<Autodesk.AutoCAD.Colors.Color, SolidColorBrush> MediaBrushMap =
        new();

    public static Color ToMediaColor(this Autodesk.AutoCAD.Colors.Color color)
    {
        switch (color.ColorMethod)
        {
            case ColorMethod.ByAci:
            {
                // Convert.ToByte throws OverflowException for any component outside 0 to 255;
                // alpha is forced opaque because index colours carry none.
                int[] rgb = AutoCadIndexToRgb.IndexToRgb(color.ColorIndex);

                return new Color
                {
                    A = 255,
                    R = Convert.ToByte(rgb[0]),
                    G = Convert.ToByte(rgb[1]),
                    B = Convert.ToByte(rgb[2])
                };
            }

            case ColorMethod.ByColor:
                return new Color
                {
                    A = color.ColorValue.A,
                    R = color.ColorValue.R,
                    G = color.ColorValue.G,
                    B = color.ColorValue.B
                };

            default:
                // ByLayer, ByBlock and any other method fall back to opaque white.
                return Colors.White;
        }
    }

    public static Color? ToNullableMediaColor(this Autodesk.AutoCAD.Colors.Color color)
    {
        switch (color.ColorMethod)
        {
            case ColorMethod.ByAci:
            {
                int[] rgb = AutoCadIndexToRgb.IndexToRgb(color.ColorIndex);

                return new Color
                {
                    A = 255,
                    R = Convert.ToByte(rgb[0]),
                    G = Convert.ToByte(rgb[1]),
                    B = Convert.ToByte(rgb[2])
                };
            }

            case ColorMethod.ByColor:
                return new Color
                {
                    A = color.ColorValue.A,
                    R = color.ColorValue.R,
                    G = color.ColorValue.G,
                    B = color.ColorValue.B
                };

            default:
                // Unlike ToMediaColor, callers can tell an unresolved colour apart from real
                // white.
                return null;
        }
    }

    public static SolidColorBrush ToMediaBrush(this Autodesk.AutoCAD.Colors.Color color, Layer layer)
    {
        // These colours depend on context, so no brush is returned and nothing is cached.
        if (color.ColorMethod == ColorMethod.ByLayer || color.ColorMethod == ColorMethod.ByBlock)
        {
            return null;
        }

        if (MediaBrushMap.TryGetValue(color, out SolidColorBrush result))
        {
            return result;
        }

        result = new SolidColorBrush(color.ToMediaColor());
        // Freezing makes the cached brush immutable, so sharing it through the map cannot let one
        // user change another's colour.
        result.Freeze();

        MediaBrushMap.Add(color, result);
        return result;
    }

    #endregion


    #region Text style

    public static Typeface ToTypeface(this Autodesk.AutoCAD.DatabaseServices.ObjectId textStyleId,
        IEnumerable<TextStyle> textStyles)
    {
        // The first matching style wins; with no match the result is null.
        var textStyle = textStyles.FirstOrDefault(i => i.TextStyleId == textStyleId);
        if (textStyle != null)
        {
            return textStyle.Typeface;
        }

        return null;
    }

    #endregion
}
