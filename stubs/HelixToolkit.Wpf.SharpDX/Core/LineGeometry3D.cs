// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): LineGeometry3D, line segments as index pairs.
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>Line segments: positions and index pairs, two a segment.</summary>
    public class LineGeometry3D : Geometry3D
    {
    }
}
