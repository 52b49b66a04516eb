// Stand-in for Autodesk AutoCAD (a CAD host): an entity or layer colour, given by layer, by block,
// as an AutoCAD Color Index (ACI) or as a true colour. Colours compare by value.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color : IEquatable<Color>
    {
        private readonly byte red;
        private readonly byte green;
        private readonly byte blue;

        private Color(ColorMethod colorMethod, short colorIndex, byte red, byte green, byte blue)
        {
            ColorMethod = colorMethod;
            ColorIndex = colorIndex;
            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        public ColorMethod ColorMethod { get; }

        /// <summary>
        /// 0 for by-block, 256 for by-layer, 1 to 255 for an ACI colour; -1 for a true colour.
        /// </summary>
        public short ColorIndex { get; }

        /// <summary>
        /// The true colour, opaque; AutoCAD colours carry no alpha.
        /// </summary>
        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(255, red, green, blue);

        /// <summary>
        /// A true colour from a WPF colour; its alpha is dropped.
        /// </summary>
        public static Color FromColor(System.Windows.Media.Color value)
        {
            return new Color(ColorMethod.ByColor, -1, value.R, value.G, value.B);
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            switch (colorMethod)
            {
                case ColorMethod.ByLayer:
                    return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
                case ColorMethod.ByBlock:
                    return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
                case ColorMethod.ByAci:
                    if (colorIndex < 1 || colorIndex > 255)
                    {
                        throw new ArgumentOutOfRangeException(nameof(colorIndex));
                    }

                    return new Color(ColorMethod.ByAci, colorIndex, 0, 0, 0);
                default:
                    return new Color(colorMethod, colorIndex, 0, 0, 0);
            }
        }

        public bool Equals(Color other)
        {
            return !ReferenceEquals(other, null) && ColorMethod == other.ColorMethod && ColorIndex == other.ColorIndex &&
                   red == other.red && green == other.green && blue == other.blue;
        }

        public override bool Equals(object obj) => Equals(obj as Color);

        public override int GetHashCode() => ((int)ColorMethod * 397) ^ (ColorIndex * 65536) ^ (red << 16) ^ (green << 8) ^ blue;

        public override string ToString()
        {
            switch (ColorMethod)
            {
                case ColorMethod.ByLayer:
                    return "BYLAYER";
                case ColorMethod.ByBlock:
                    return "BYBLOCK";
                case ColorMethod.ByColor:
                    return $"{red},{green},{blue}";
                default:
                    return ColorIndex.ToString();
            }
        }
    }
}
