/*
 * Supplies fixed lists of styling choices, each pairing a WPF or enum value with its display text,
 * plus two helpers: one turns a dash option into a WPF dash array and one makes a random opaque
 * color. The lists are lazy iterators, so every enumeration yields new tuples in the same fixed
 * order. The only shared state is the single Random behind the color helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.Symbology
{
    internal static class DisplayHelpers
    {
        /// <summary>
        /// The order of the yields is the order callers receive, and each label is the text shown
        /// for its value.
        /// </summary>
        public static IEnumerable<Tuple<DisplayUnit, string>> DisplayUnitOptions
        {
            get
            {
                yield return Tuple.Create(DisplayUnit.Pixels, "Pixels");
                yield return Tuple.Create(DisplayUnit.MapUnits, "Map Units");
            }
        }

        public static IEnumerable<Tuple<PenLineCap, string>> PenLineCapOptions
        {
            get
            {
                yield return Tuple.Create(PenLineCap.Flat, "Flat");
                yield return Tuple.Create(PenLineCap.Square, "Square");
                yield return Tuple.Create(PenLineCap.Round, "Round");
                yield return Tuple.Create(PenLineCap.Triangle, "Triangle");
            }
        }

        public static IEnumerable<Tuple<PenLineJoin, string>> PenLineJoinOptions
        {
            get
            {
                yield return Tuple.Create(PenLineJoin.Bevel, "Bevel");
                yield return Tuple.Create(PenLineJoin.Miter, "Miter");
                yield return Tuple.Create(PenLineJoin.Round, "Round");
            }
        }

        /// <summary>
        /// None has no case of its own in ToDashArray, so it gets the Solid pattern there.
        /// </summary>
        public static IEnumerable<Tuple<DashStyleOption, string>> DashStyleOptions
        {
            get
            {
                yield return Tuple.Create(DashStyleOption.Solid, "Solid");
                yield return Tuple.Create(DashStyleOption.None, "None");
                yield return Tuple.Create(DashStyleOption.Dash, "Dash");
                yield return Tuple.Create(DashStyleOption.Dot, "Dot");
                yield return Tuple.Create(DashStyleOption.DashDot, "Dash Dot");
                yield return Tuple.Create(DashStyleOption.DashDotDot, "Dash Dot Dot");
            }
        }

        /// <summary>
        /// Copies the dash lengths of the matching predefined WPF DashStyle into a new array, so
        /// callers can keep or change the result without touching the shared DashStyles objects.
        /// Any value without a case, including Solid and None, falls to Solid's pattern. For
        /// example, Dash returns a copy of DashStyles.Dash.Dashes.
        /// </summary>
        public static double[] ToDashArray(this DashStyleOption value)
        {
            switch (value)
            {
                case DashStyleOption.Dash:
                    return DashStyles.Dash.Dashes.ToArray();

                case DashStyleOption.Dot:
                    return DashStyles.Dot.Dashes.ToArray();

                case DashStyleOption.DashDot:
                    return DashStyles.DashDot.Dashes.ToArray();

                case DashStyleOption.DashDotDot:
                    return DashStyles.DashDotDot.Dashes.ToArray();

                default:
                    return DashStyles.Solid.Dashes.ToArray();
            }
        }

        /// <summary>
        /// Common point sizes in ascending order from 8 to 72, with wider steps at the large end.
        /// </summary>
        public static IEnumerable<double> FontSizeOptions
        {
            get
            {
                yield return 8.0;
                yield return 9.0;
                yield return 10.0;
                yield return 12.0;
                yield return 14.0;
                yield return 16.0;
                yield return 18.0;
                yield return 20.0;
                yield return 22.0;
                yield return 24.0;
                yield return 26.0;
                yield return 28.0;
                yield return 36.0;
                yield return 48.0;
                yield return 72.0;
            }
        }

        public static IEnumerable<Tuple<FontStyle, string>> FontStyleOptions
        {
            get
            {
                yield return Tuple.Create(FontStyles.Normal, "Normal");
                yield return Tuple.Create(FontStyles.Italic, "Italic");
                yield return Tuple.Create(FontStyles.Oblique, "Oblique");
            }
        }

        /// <summary>
        /// Listed alphabetically. In WPF several names are the same FontWeight value, such as
        /// Normal and Regular or Heavy and Black, so a search by weight finds the first of them.
        /// </summary>
        public static IEnumerable<Tuple<FontWeight, string>> FontWeightOptions
        {
            get
            {
                yield return Tuple.Create(FontWeights.Black, "Black");
                yield return Tuple.Create(FontWeights.Bold, "Bold");
                yield return Tuple.Create(FontWeights.DemiBold, "DemiBold");
                yield return Tuple.Create(FontWeights.ExtraBlack, "ExtraBlack");
                yield return Tuple.Create(FontWeights.ExtraBold, "ExtraBold");
                yield return Tuple.Create(FontWeights.ExtraLight, "ExtraLight");
                yield return Tuple.Create(FontWeights.Heavy, "Heavy");
                yield return Tuple.Create(FontWeights.Light, "Light");
                yield return Tuple.Create(FontWeights.Medium, "Medium");
                yield return Tuple.Create(FontWeights.Normal, "Normal");
                yield return Tuple.Create(FontWeights.Regular, "Regular");
                yield return Tuple.Create(FontWeights.SemiBold, "SemiBold");
                yield return Tuple.Create(FontWeights.Thin, "Thin");
                yield return Tuple.Create(FontWeights.UltraBlack, "UltraBlack");
                yield return Tuple.Create(FontWeights.UltraBold, "UltraBold");
                yield return Tuple.Create(FontWeights.UltraLight, "UltraLight");
            }
        }

        /// <summary>
        /// Three random bytes become red, green and blue, and FromRgb sets full alpha, so the color
        /// is opaque. Example: bytes 12, 200 and 90 give #FF0CC85A.
        /// </summary>
        public static Color GetRandomColor()
        {
            var bytes = new byte[3];
            Random.NextBytes(bytes);
            return Color.FromRgb(bytes[0], bytes[1], bytes[2]);
        }

        /// <summary>
        /// A static readonly field, so it is created once and shared by every GetRandomColor call.
        /// </summary>
        private static readonly Random Random = new Random();
    }
}
