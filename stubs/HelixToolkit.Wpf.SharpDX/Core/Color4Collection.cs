// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Color4Collection, a list of colours.
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class Color4Collection : FastList<Color4>
    {
        public Color4Collection(IEnumerable<Color4> items)
            : base(items)
        {
        }
    }
}
