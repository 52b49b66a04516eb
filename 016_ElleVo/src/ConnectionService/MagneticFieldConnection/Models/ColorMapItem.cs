/*
 * Pairs a scientific color map with a WPF bitmap palette for indexed heat-map images, in two
 * variants: one whose palette index 0 is transparent, followed by 255 map colors, and one of 256
 * opaque map colors.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SciColor = ElleVo.Common.SciColor;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models;

internal class ColorMapItem : IColorMapItem
{
    public static ColorMapItem CreateWithTransparency(ColorMapConfig config)
    {
        // Only 255 colors are generated so that the transparent entry prepended below keeps the
        // palette at 256 entries, the maximum an Indexed8 bitmap can address.
        var colorMap      = new SciColor.ColorMap(config.Palette, config.Lower, config.Upper, 255);

        List<Color> colors = [Colors.Transparent];

        colors.AddRange(colorMap.Colors());

        var bitmapPalette = new BitmapPalette(colors);

        return new ColorMapItem(colorMap, bitmapPalette);
    }

    public static ColorMapItem Create(ColorMapConfig config)
    {
        // All 256 palette slots hold map colors here, so no index is transparent.
        var colorMap = new SciColor.ColorMap(config.Palette, config.Lower, config.Upper, 256);

        var bitmapPalette = new BitmapPalette(new List<Color>(colorMap.Colors()));

        return new ColorMapItem(colorMap, bitmapPalette);

    }

    public ColorMapItem(SciColor.ColorMap colorMap, BitmapPalette bitmapPalette)
    {
        ColorMap = colorMap;
        BitmapPalette = bitmapPalette;
    }

    public SciColor.ColorMap ColorMap { get; private set; }

    public BitmapPalette BitmapPalette { get; private set; }
}
