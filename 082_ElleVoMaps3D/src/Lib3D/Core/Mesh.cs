/*
 * Holds the WPF geometry and material for one mesh. It freezes the collections and material it is
 * given, so later changes to them throw and the frozen objects can be read from other threads.
 */
namespace ElleVo.Maps3D.Lib3D.Core
{
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    using ElleVo.Maps3D.Lib3D.Elevation;

    public class Mesh
    {
        public Mesh(
            Point3DCollection positions, 
            Int32Collection triangleIndices, 
            Vector3DCollection normals, 
            Material material,
            Rect3D? bounds = default(Rect3D?))
        {
            Positions = positions;
            TriangleIndices = triangleIndices;
            Normals = normals;
            Material = material;
            // A missing bounds argument becomes Rect3D.Empty rather than a computed box.
            Bounds = bounds ?? Rect3D.Empty;
            

            // The null-conditional calls let any of these arguments be null without failing.
            Positions?.Freeze();
            TriangleIndices?.Freeze();
            Normals?.Freeze();
            Material?.Freeze();
        }

        public Point3DCollection Positions { get; private set; }
        
        /// <summary>
        /// Unlike the other members, this stays settable and is not frozen by the constructor.
        /// </summary>
        public PointCollection TextureCoordinates { get; set; }

        public Int32Collection TriangleIndices { get; private set; }

        public Vector3DCollection Normals { get; private set; }

        public Material Material { get; private set; }

        public Rect3D Bounds { get; private set; }
    }
}
