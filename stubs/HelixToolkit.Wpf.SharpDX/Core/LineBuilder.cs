// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): LineBuilder, builds line segment geometry.
using System.Collections.Generic;
using System.Linq;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class LineBuilder
    {
        private readonly Vector3Collection positions = new Vector3Collection();
        private readonly IntCollection lineIndices = new IntCollection();

        public void AddLine(Vector3 p0, Vector3 p1)
        {
            positions.Add(p0);
            lineIndices.Add(positions.Count - 1);
            positions.Add(p1);
            lineIndices.Add(positions.Count - 1);
        }

        public LineGeometry3D ToLineGeometry3D()
        {
            return new LineGeometry3D
            {
                Positions = new Vector3Collection(positions),
                Indices = new IntCollection(lineIndices),
            };
        }

        /// <summary>The 12 edges of the axis-aligned box around the points.</summary>
        public static LineGeometry3D GenerateBoundingBox(IList<Vector3> points)
        {
            return GenerateBoundingBox(BoundingBox.FromPoints(points.ToArray()));
        }

        public static LineGeometry3D GenerateBoundingBox(BoundingBox bound)
        {
            var corners = bound.GetCorners();
            var builder = new LineBuilder();
            // GetCorners gives the four corners of the max-Z face in order round it, then those of the
            // min-Z face in the same order, so corner i and corner i + 4 share an edge.
            for (int i = 0; i < 4; i++)
            {
                builder.AddLine(corners[i], corners[(i + 1) % 4]);
                builder.AddLine(corners[4 + i], corners[4 + ((i + 1) % 4)]);
                builder.AddLine(corners[i], corners[4 + i]);
            }

            return builder.ToLineGeometry3D();
        }
    }
}
