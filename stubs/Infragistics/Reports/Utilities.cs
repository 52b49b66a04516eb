// Stand-in for Infragistics: colour helpers of the reporting engine.
using System;
using System.Globalization;

namespace Infragistics.Reports;

public static class Utilities
{
    /// <summary>
    /// Parses a colour as the report definitions write it: a name ("White"), "#RGB", "#RRGGBB" or "#AARRGGBB".
    /// Null, empty or unknown text gives a fully transparent colour.
    /// </summary>
    public static System.Windows.Media.Color ParseColor(string color)
    {
        if (string.IsNullOrWhiteSpace(color))
        {
            return System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        }

        var text = color.Trim();
        if (text.StartsWith("#", StringComparison.Ordinal))
        {
            var hex = text.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = string.Empty;
                foreach (var c in hex)
                {
                    expanded += new string(c, 2);
                }

                hex = expanded;
            }

            uint value;
            if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                if (hex.Length == 6)
                {
                    value |= 0xFF000000;
                }

                return System.Windows.Media.Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            }

            return System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        }

        var known = System.Drawing.Color.FromName(text);
        if (known.IsKnownColor)
        {
            return System.Windows.Media.Color.FromArgb(known.A, known.R, known.G, known.B);
        }

        return System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
    }

    /// <summary>
    /// Blends a colour over a matte colour by the source's alpha (source-over). Takes and returns colours of the same
    /// kind (System.Drawing.Color or System.Windows.Media.Color); the result is opaque.
    /// </summary>
    public static dynamic PerformDynamicAlphaBlending(dynamic source, dynamic matte)
    {
        double alpha = (byte)source.A / 255.0;
        byte r = (byte)Math.Round(((byte)source.R * alpha) + ((byte)matte.R * (1 - alpha)));
        byte g = (byte)Math.Round(((byte)source.G * alpha) + ((byte)matte.G * (1 - alpha)));
        byte b = (byte)Math.Round(((byte)source.B * alpha) + ((byte)matte.B * (1 - alpha)));
        if (source is System.Windows.Media.Color)
        {
            return System.Windows.Media.Color.FromArgb(255, r, g, b);
        }

        return System.Drawing.Color.FromArgb(255, r, g, b);
    }
}
