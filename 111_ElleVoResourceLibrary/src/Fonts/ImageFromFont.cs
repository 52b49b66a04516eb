using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.ResourceLibrary.Fonts;

/// <summary>
/// Draws the text of a text block (usually a single glyph) to an image, e.g. for ribbon and menu
/// icons.
/// </summary>
public class ImageFromFont
{
    private readonly TextBlock textBlock;

    public ImageFromFont(TextBlock textBlock)
    {
        this.textBlock = textBlock ?? throw new ArgumentNullException(nameof(textBlock));
    }

    /// <summary>
    /// The text in the block's font, size and foreground (black where none is set), centred in a
    /// square at least one em wide. The image is frozen where its brush allows, so it can be
    /// shared across threads.
    /// </summary>
    public ImageSource GetImageSource()
    {
        var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
        var text = new FormattedText(
            textBlock.Text ?? string.Empty,
            CultureInfo.CurrentUICulture,
            textBlock.FlowDirection,
            typeface,
            textBlock.FontSize,
            textBlock.Foreground ?? Brushes.Black,
            1.0);

        double size = Math.Max(textBlock.FontSize, Math.Max(text.WidthIncludingTrailingWhitespace, text.Height));

        var drawing = new DrawingGroup();
        using (DrawingContext context = drawing.Open())
        {
            // The transparent square fixes the image's bounds, so every icon has the same size
            // whatever the extent of its glyph.
            context.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, size, size));
            context.DrawText(text, new Point((size - text.WidthIncludingTrailingWhitespace) / 2, (size - text.Height) / 2));
        }

        var image = new DrawingImage(drawing);
        if (image.CanFreeze)
            image.Freeze();
        return image;
    }
}
