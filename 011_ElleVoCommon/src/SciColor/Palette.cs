using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace ElleVo.Common.SciColor
{
    /// <summary>
    /// The scientific colour palettes: each is a list of evenly spaced colour stops, from the low end
    /// of the range to the high end, between which ColorMap interpolates.
    /// </summary>
    public static class Palette
    {
        private static readonly Dictionary<string, Color[]> Stops = new Dictionary<string, Color[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Inferno", FromHex(0x000004, 0x420A68, 0x932667, 0xDD513A, 0xFCA50A, 0xFCFFA4) },
            { "Magma", FromHex(0x000004, 0x3B0F70, 0x8C2981, 0xDE4968, 0xFE9F6D, 0xFCFDBF) },
            { "Plasma", FromHex(0x0D0887, 0x6A00A8, 0xB12A90, 0xE16462, 0xFCA636, 0xF0F921) },
            { "Viridis", FromHex(0x440154, 0x414487, 0x2A788E, 0x22A884, 0x7AD151, 0xFDE725) },
            { "Gray", FromHex(0x000000, 0xFFFFFF) },
        };

        public static IEnumerable<PaletteOption> PaletteOptions => Stops.Keys.Select(i => new PaletteOption(i));

        /// <summary>
        /// The stops of the named palette, the name matched ignoring case; an unknown name throws.
        /// </summary>
        public static Color[] GetStops(string name)
        {
            if (name == null || !Stops.TryGetValue(name, out var stops))
            {
                throw new ArgumentException($"Unknown palette '{name}'.", nameof(name));
            }

            return stops;
        }

        private static Color[] FromHex(params int[] values)
        {
            return values.Select(i => Color.FromRgb((byte)(i >> 16), (byte)(i >> 8), (byte)i)).ToArray();
        }
    }
}
