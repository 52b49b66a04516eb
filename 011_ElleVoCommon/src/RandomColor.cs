using System;
using System.Windows.Media;

namespace ElleVo.Common;

/// <summary>
/// Random colours that look good together: a hue from the scheme's range, then a saturation and a
/// brightness chosen by the luminosity (in the manner of the randomColor generator), so that for
/// example Bright gives saturated, clearly visible colours and Dark gives deep ones.
/// </summary>
public static class RandomColor
{
    private static readonly Random random = new Random();
    private static readonly object randomLock = new object();

    public static Color GetColor()
    {
        return GetColor(ColorScheme.Random, Luminosity.Random);
    }

    public static Color GetColor(ColorScheme scheme, Luminosity luminosity)
    {
        lock (randomLock)
        {
            var hue = PickHue(scheme);
            var saturation = scheme == ColorScheme.Monochrome ? 0 : PickSaturation(luminosity);
            var brightness = PickBrightness(luminosity, saturation);
            return FromHsb(hue, saturation / 100.0, brightness / 100.0);
        }
    }

    private static int PickHue(ColorScheme scheme)
    {
        var (min, max) = scheme switch
        {
            ColorScheme.Red => (-26, 18),
            ColorScheme.Orange => (19, 46),
            ColorScheme.Yellow => (47, 62),
            ColorScheme.Green => (63, 178),
            ColorScheme.Blue => (179, 257),
            ColorScheme.Purple => (258, 282),
            ColorScheme.Pink => (283, 334),
            _ => (0, 359),
        };

        var hue = random.Next(min, max + 1);
        return hue < 0 ? hue + 360 : hue;
    }

    private static int PickSaturation(Luminosity luminosity)
    {
        return luminosity switch
        {
            Luminosity.Bright => random.Next(55, 101),
            Luminosity.Dark => random.Next(70, 101),
            Luminosity.Light => random.Next(20, 56),
            Luminosity.Medium => random.Next(40, 86),
            _ => random.Next(20, 101),
        };
    }

    private static int PickBrightness(Luminosity luminosity, int saturation)
    {
        return luminosity switch
        {
            Luminosity.Bright => random.Next(75, 101),
            Luminosity.Dark => random.Next(25, 51),
            Luminosity.Light => random.Next(85, 101),
            Luminosity.Medium => random.Next(51, 85),
            // Grey tones and free choice: anything from a dark to a light colour.
            _ => random.Next(saturation == 0 ? 20 : 40, 101),
        };
    }

    private static Color FromHsb(int hue, double saturation, double brightness)
    {
        var c = brightness * saturation;
        var x = c * (1 - Math.Abs((hue / 60.0) % 2 - 1));
        var m = brightness - c;
        double r, g, b;
        if (hue < 60) { r = c; g = x; b = 0; }
        else if (hue < 120) { r = x; g = c; b = 0; }
        else if (hue < 180) { r = 0; g = c; b = x; }
        else if (hue < 240) { r = 0; g = x; b = c; }
        else if (hue < 300) { r = x; g = 0; b = c; }
        else { r = c; g = 0; b = x; }

        return Color.FromRgb((byte)Math.Round((r + m) * 255), (byte)Math.Round((g + m) * 255), (byte)Math.Round((b + m) * 255));
    }
}
