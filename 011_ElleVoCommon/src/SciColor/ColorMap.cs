using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace ElleVo.Common.SciColor
{
    /// <summary>
    /// A named palette spread over the value range Lower..Upper in count colours.
    /// </summary>
    public class ColorMap
    {
        private readonly Color[] colors;

        public ColorMap(string paletteName, double lower, double upper, int count)
        {
            if (count < 2)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            var stops = Palette.GetStops(paletteName);

            PaletteName = paletteName;
            Lower = lower;
            Upper = upper;
            colors = new Color[count];

            for (int i = 0; i < count; i++)
            {
                // Position along the stops: colour i of count sits at i/(count-1) of the palette.
                double position = (double)i / (count - 1) * (stops.Length - 1);
                int index = Math.Min((int)position, stops.Length - 2);
                double fraction = position - index;
                colors[i] = Lerp(stops[index], stops[index + 1], fraction);
            }
        }

        public string PaletteName { get; }

        public double Lower { get; }

        public double Upper { get; }

        public IEnumerable<Color> Colors() => colors;

        /// <summary>
        /// The index of the colour for the value: 0 at or below Lower, the last at or above Upper.
        /// </summary>
        public int GetPaletteIndex(double value)
        {
            if (double.IsNaN(value) || Upper <= Lower || value <= Lower)
            {
                return 0;
            }

            if (value >= Upper)
            {
                return colors.Length - 1;
            }

            return (int)Math.Round((value - Lower) / (Upper - Lower) * (colors.Length - 1));
        }

        private static Color Lerp(Color a, Color b, double t)
        {
            return Color.FromRgb(
                (byte)Math.Round(a.R + (b.R - a.R) * t),
                (byte)Math.Round(a.G + (b.G - a.G) * t),
                (byte)Math.Round(a.B + (b.B - a.B) * t));
        }
    }
}
