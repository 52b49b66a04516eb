// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): billboard text geometries (screen-facing text at 3D points).
using System.Collections.Generic;
using System.Windows;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public enum BillboardVerticalAlignment
    {
        Center,
    }

    public enum BillboardHorizontalAlignment
    {
        Center,
    }

    /// <summary>One text placed at a point.</summary>
    public class TextInfo
    {
        public TextInfo()
        {
        }

        public TextInfo(string text, Vector3 origin)
        {
            Text = text;
            Origin = origin;
        }

        public string Text { get; set; }

        public Vector3 Origin { get; set; }

        public Color4 Foreground { get; set; } = Color.Black;

        public float Scale { get; set; } = 1;
    }

    public abstract class BillboardBase : Geometry3D
    {
    }

    /// <summary>One text with its font and colours.</summary>
    public class BillboardSingleText3D : BillboardBase
    {
        public TextInfo TextInfo { get; set; } = new TextInfo();

        public int FontSize { get; set; } = 12;

        public Color4 FontColor { get; set; } = Color.Black;

        public Color4 BackgroundColor { get; set; } = Color.Transparent;

        public FontStyle FontStyle { get; set; } = FontStyles.Normal;

        public FontWeight FontWeight { get; set; } = FontWeights.Normal;

        public BillboardVerticalAlignment VerticalAlignment { get; set; } = BillboardVerticalAlignment.Center;

        public BillboardHorizontalAlignment HorizontalAlignment { get; set; } = BillboardHorizontalAlignment.Center;
    }

    /// <summary>Several texts, each at its own point.</summary>
    public class BillboardText3D : BillboardBase
    {
        public IList<TextInfo> TextInfo { get; } = new List<TextInfo>();
    }
}
