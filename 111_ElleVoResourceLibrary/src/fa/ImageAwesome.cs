using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.ResourceLibrary.fa;

/// <summary>
/// Draws FontAwesome icons to images, e.g. for ribbon, menu and status icons.
/// </summary>
public static class ImageAwesome
{
    private static readonly Typeface FontAwesomeTypeface = new Typeface(
        FontAwesome.FontAwesomeFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

    /// <summary>
    /// The icon drawn with the brush, centred in an <paramref name="emSize"/> square.
    /// </summary>
    public static ImageSource CreateImageSource(FontAwesomeIcon icon, Brush foregroundBrush, double emSize = 100)
    {
        return CreateImageSource(new[] { icon }, foregroundBrush, emSize);
    }

    /// <summary>
    /// The icons drawn one over the other (the first at the bottom) with the brush, each centred
    /// in the same <paramref name="emSize"/> square: e.g. an icon with a "ban" sign over it.
    /// <see cref="FontAwesomeIcon.None"/> adds nothing. The image is frozen where the brush
    /// allows, so it can be shared across threads.
    /// </summary>
    public static ImageSource CreateImageSource(IEnumerable<FontAwesomeIcon> icons, Brush foregroundBrush, double emSize = 100)
    {
        if (icons == null)
            throw new ArgumentNullException(nameof(icons));

        var drawing = new DrawingGroup();
        using (DrawingContext context = drawing.Open())
        {
            // The transparent square fixes the image's bounds, so the layers line up and every
            // icon has the same size whatever the extent of its glyph.
            context.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, emSize, emSize));

            foreach (FontAwesomeIcon icon in icons)
            {
                if (icon == FontAwesomeIcon.None)
                    continue;

                var text = new FormattedText(
                    icon.ToGlyph(),
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    FontAwesomeTypeface,
                    emSize,
                    foregroundBrush ?? Brushes.Black,
                    1.0);
                context.DrawText(text, new Point((emSize - text.WidthIncludingTrailingWhitespace) / 2, (emSize - text.Height) / 2));
            }
        }

        var image = new DrawingImage(drawing);
        if (image.CanFreeze)
            image.Freeze();
        return image;
    }
}
