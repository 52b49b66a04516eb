// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): conversions from SharpDX colours to WPF colours.
using global::SharpDX;
using Color = System.Windows.Media.Color;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class Media3DExtension
    {
        /// <summary>Channels scaled from 0..1 to 0..255, clamped.</summary>
        public static Color ToColor(this Color4 color)
        {
            return Color.FromArgb(ToByte(color.Alpha), ToByte(color.Red), ToByte(color.Green), ToByte(color.Blue));
        }

        private static byte ToByte(float channel)
        {
            var value = channel * 255f;
            if (value <= 0)
            {
                return 0;
            }

            if (value >= 255)
            {
                return 255;
            }

            return (byte)System.Math.Round(value);
        }
    }
}
