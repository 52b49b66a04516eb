// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): LineGeometry3D, line segments as index pairs.
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>Line segments: positions and index pairs, two a segment.</summary>
    public class LineGeometry3D : Geometry3D
    {
        public IEnumerable<Line> Lines
        {
            get
            {
                if (Positions == null || Indices == null)
                {
                    yield break;
                }

                for (int i = 0; i + 1 < Indices.Count; i += 2)
                {
                    yield return new Line { P0 = Positions[Indices[i]], P1 = Positions[Indices[i + 1]] };
                }
            }
        }

        public struct Line
        {
            public Vector3 P0;
            public Vector3 P1;
        }
    }
}
