// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Vector3Collection, a list of 3D vectors (positions, normals).
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class Vector3Collection : FastList<Vector3>
    {
        public Vector3Collection()
        {
        }

        public Vector3Collection(IEnumerable<Vector3> items)
            : base(items)
        {
        }
    }
}
