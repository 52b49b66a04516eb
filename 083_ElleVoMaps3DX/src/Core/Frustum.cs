using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Core
{
    /// <summary>
    /// The six planes of a view frustum, each facing inwards, so a point inside the frustum has a
    /// positive signed distance to all of them.
    /// </summary>
    public class Frustum
    {
        /// <summary>
        /// Extracts the planes from a view-projection matrix in WPF's row-vector convention (clip =
        /// point · matrix) with a Direct3D depth range of 0..w. When the matrix is a world-to-camera
        /// transform times the camera's view-projection, the planes are in world coordinates.
        /// </summary>
        public Frustum(Matrix3D m)
        {
            // Clip space keeps -w <= x, y <= w and 0 <= z <= w; each inequality, written with the
            // matrix columns, is one plane (Gribb and Hartmann).
            Left = new Plane(m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31, m.M44 + m.OffsetX);
            Right = new Plane(m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31, m.M44 - m.OffsetX);
            Bottom = new Plane(m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32, m.M44 + m.OffsetY);
            Top = new Plane(m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32, m.M44 - m.OffsetY);
            Near = new Plane(m.M13, m.M23, m.M33, m.OffsetZ);
            Far = new Plane(m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33, m.M44 - m.OffsetZ);
        }

        public Plane Left { get; }

        public Plane Right { get; }

        public Plane Bottom { get; }

        public Plane Top { get; }

        public Plane Near { get; }

        public Plane Far { get; }

        /// <summary>
        /// False only when the sphere lies wholly behind one of the planes; a sphere near a corner
        /// outside the frustum may still count as intersecting.
        /// </summary>
        public bool Intersects(Sphere sphere)
        {
            foreach (var plane in new[] { Near, Far, Left, Right, Top, Bottom })
            {
                if (sphere.Center.SignedDistanceTo(plane) < -sphere.Radius)
                    return false;
            }

            return true;
        }
    }
}
