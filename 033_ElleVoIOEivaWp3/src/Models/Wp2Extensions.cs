/*
 * Converts WP2 text fields into the display types of the waypoint model: colours, symbol types and
 * range-ring sets. It also provides an equality check over the fields a WP2 line can set. Colour
 * and symbol parsing never throw; malformed or null input falls back to LawnGreen and SwimmerXor.
 * ToRingSet reuses the colour parsing, so rings take the foreground colour.
 */
using System;
using System.Windows.Media;
using ElleVo.Common.Units;
using ElleVo.Maps;
using ElleVo.NavViewCore.Visualizations;
using ElleVo.Waypoints;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    internal static class Wp2Extensions
    {
        /// <summary>
        /// Accepts "N", read as a packed RGB integer, or "N.P", where P picks palette 1 or 2. Any
        /// other P reads N as RGB and passes it through ToContrastingColor. Examples: "255" gives
        /// pure red, "3.1" IndianRed and "3.2" Yellow. Three or more dot-separated parts, an empty
        /// string or non-numeric text all return LawnGreen.
        /// </summary>
        public static Color ToWp2Color(this string value)
        {
            if (value == null)
                return Colors.LawnGreen;

            try
            {
                var parts = value.Split('.');
                switch (parts.Length)
                {
                    case 1:
                        return ToColorFromRgb(int.Parse(parts[0]));

                    case 2: 
                        switch (int.Parse(parts[1]))
                        {
                            case 1:
                                return ToColorFromPalette1(int.Parse(parts[0]));
                            case 2:
                                return ToColorFromPalette2(int.Parse(parts[0]));
                            default:
                                // A palette number other than 1 or 2, such as the 0 in "255.0", is
                                // not rejected; N is used as RGB and ToContrastingColor is applied
                                // to that colour.
                                return ToColorFromRgb(int.Parse(parts[0])).ToContrastingColor();
                        }
                }
            }
            catch
            {
            }
            return Colors.LawnGreen;
        }

        /// <summary>
        /// Red comes from bits 0-7, green from bits 8-15 and blue from bits 16-23; bits 24-31 are
        /// not read.
        /// </summary>
        private static Color ToColorFromRgb(this int value)
        {
            // Example: 0xFF8040 (16744512) gives red 0x40 (64), green 0x80 (128) and blue 0xFF
            // (255). The value -1 has every bit set and gives white.
            var r = (byte)((value >> 0) & 255);
            var g = (byte)((value >> 8) & 255);
            var b = (byte)((value >> 16) & 255);

            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Maps palette-1 indices 0 to 16 to named colours; any other index, including negatives,
        /// returns LawnGreen.
        /// </summary>
        private static Color ToColorFromPalette1(this int value)
        {
            switch (value)
            {
                case 0:
                    return Colors.DarkBlue;
                case 1:
                    return Colors.Bisque;
                case 2:
                    return Colors.Red;
                case 3:
                    return Colors.IndianRed;
                case 4:
                    return Colors.Green;
                case 5:
                    return Colors.LightGreen;
                case 6:
                    return Colors.Blue;
                case 7:
                    return Colors.LightBlue;
                case 8:
                    return Colors.Cyan;
                case 9:
                    return Colors.LightCyan;
                case 10:
                    return Colors.Orange;
                case 11:
                    return Colors.Yellow;
                case 12:
                    return Colors.Goldenrod;
                case 13:
                    return Colors.Brown;
                case 14:
                    return Colors.Magenta;
                case 15:
                    return Colors.Pink;
                case 16:
                    return Colors.Beige;

            }
            return Colors.LawnGreen;
        }

        /// <summary>
        /// A second palette with indices 0 to 21, where the same index can differ from palette 1: 3
        /// is IndianRed there but Yellow here. Out-of-range indices return LawnGreen.
        /// </summary>
        private static Color ToColorFromPalette2(this int value)
        {
            switch (value)
            {
                case 0:
                    return Colors.DarkBlue;
                case 1:
                    return Colors.Bisque;
                case 2:
                    return Colors.Red;
                case 3:
                    return Colors.Yellow;
                case 4:
                    return Colors.Green;
                case 5:
                    return Colors.Cyan;
                case 6:
                    return Colors.Blue;
                case 7:
                    return Colors.Magenta;
                case 8:
                    return Colors.Black;
                case 9:
                    return Colors.LightGreen;
                case 10:
                    return Colors.LightCyan;
                case 11:
                    return Colors.LightBlue;
                case 12:
                    return Colors.Pink;
                case 13:
                    return Colors.IndianRed;
                case 14:
                    return Colors.Orange;
                case 15:
                    return Colors.Brown;
                case 16:
                    return Colors.Beige;
                case 17:
                    return Colors.Goldenrod;
                case 18:
                    return Colors.Gold;
                case 19:
                    return Colors.DarkGray;
                case 20:
                    return Colors.Gray;
                case 21:
                    return Colors.LightGray;
            }
            return Colors.LawnGreen;
        }

        /// <summary>
        /// Only the integer before the first dot counts, so "-2.5" maps like -2 to ROV. Every
        /// listed code is negative. A zero or positive code, an unlisted negative such as -4, null
        /// or unparsable text yields SwimmerXor. Several codes share a type: -1 and -12 both give
        /// Cargo.
        /// </summary>
        public static EntitySymbolType ToWp2Symbol(this string value)
        {
            if (value == null)
                return EntitySymbolType.SwimmerXor;

            try
            {
                var parts = value.Split('.');
                if (parts.Length > 0)
                {
                    int symbol = int.Parse(parts[0]);

                    switch (symbol)
                    {
                        case -1: return EntitySymbolType.Cargo;
                        case -3:
                        case -2: return EntitySymbolType.ROV;
                        case -5: return EntitySymbolType.Person;
                        case -6: return EntitySymbolType.Empty;
                        case -8: return EntitySymbolType.ROV;
                        case -9: return EntitySymbolType.Platform;
                        case -11:
                        case -10: return EntitySymbolType.SwimmerXor;
                        case -12: return EntitySymbolType.Cargo;
                        case -13: return EntitySymbolType.Vessel;
                        case -14: return EntitySymbolType.Victim;
                        case -15: return EntitySymbolType.Person;
                        case -16: return EntitySymbolType.Platform;
                        default:
                            return EntitySymbolType.SwimmerXor;
                    }
                }
            }
            catch
            {
            }
            return EntitySymbolType.SwimmerXor;
        }

        /// <summary>
        /// Without a Radius the set is returned empty. Otherwise it holds the base ring. When
        /// ExtraCircles and RadiusInc are both present, it adds one ring per whole extra circle,
        /// each RadiusInc further out. Example: Radius 10, ExtraCircles 2.7, RadiusInc 5 gives
        /// rings at 10, 15 and 20 m. A zero or negative count adds none.
        /// </summary>
        public static RingSet ToRingSet(this WP2Item wp2)
        {
            var ringSet = new RingSet();

            if (wp2.Radius == null)
                return ringSet;

            // All rings share the foreground colour; a null FgColor gives LawnGreen.
            var color = wp2.FgColor.ToWp2Color();

            ringSet.Rings.Add(new Ring { Radius = Length.FromMetres(wp2.Radius.Value), Color = color });
            if (wp2.ExtraCircles != null && wp2.RadiusInc != null)
            {
                var count = Math.Truncate(wp2.ExtraCircles.Value);

                for (int i = 0; i < count; ++i)
                {
                    ringSet.Rings.Add(new Ring { Radius = Length.FromMetres(wp2.Radius.Value + (i + 1) * wp2.RadiusInc.Value), Color = color });
                }
            }
            return ringSet;
        }

        /// <summary>
        /// Compares only name, active flag, position, elevation, symbol type and colour, text
        /// colour and rings; Category, for one, is not compared. The receiver and both Graphics
        /// chains are dereferenced without checks, so they must be non-null; only a null other is
        /// handled.
        /// </summary>
        public static bool IsWp2Equal(this Waypoints.Waypoint wp2Waypoint, Waypoints.Waypoint other)
        {
            if (other == null)
                return false;

            return wp2Waypoint.Name == other.Name &&
                wp2Waypoint.Active == other.Active &&
                wp2Waypoint.Geographic2D == other.Geographic2D &&
                wp2Waypoint.Elevation == other.Elevation &&
                wp2Waypoint.Graphics.SymbolConfig.Symbol.Symbol == other.Graphics.SymbolConfig.Symbol.Symbol &&
                wp2Waypoint.Graphics.SymbolConfig.Symbol.Color == other.Graphics.SymbolConfig.Symbol.Color &&
                wp2Waypoint.Graphics.SymbolConfig.Text.Color == other.Graphics.SymbolConfig.Text.Color &&
                wp2Waypoint.Rings.Equals(other.Rings);
        }
    }
}
