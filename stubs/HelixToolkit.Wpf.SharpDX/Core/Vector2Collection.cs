// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Vector2Collection, a list of 2D vectors (texture coordinates).
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class Vector2Collection : FastList<Vector2>
    {
        public Vector2Collection()
        {
        }

        public Vector2Collection(int capacity)
            : base(capacity)
        {
        }

        public Vector2Collection(IEnumerable<Vector2> items)
            : base(items)
        {
        }
    }
}
