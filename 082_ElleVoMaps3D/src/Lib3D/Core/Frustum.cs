namespace ElleVo.Maps3D.Lib3D.Core
{
    using System.Linq;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// The six planes of a view frustum, each facing inwards, so a point inside the frustum has a
    /// positive signed distance to all of them.
    /// </summary>
    public class Frustum
    {
        /// <summary>
        /// Extracts the planes from a view-projection matrix in WPF's row-vector convention (clip =
        /// point · matrix) with a Direct3D depth range of 0..w, as HelixToolkit's camera transform
        /// gives. Combined with a model transform, the planes are in that model's local space.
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

        /// <summary>
        /// The same frustum moved by offset: a point p inside the given frustum gives p + offset
        /// inside the new one, e.g. a local frustum moved by the model origin gives the
        /// real-world frustum.
        /// </summary>
        public Frustum(Frustum frustum, Vector3D offset)
        {
            Left = new Plane(frustum.Left, offset);
            Right = new Plane(frustum.Right, offset);
            Bottom = new Plane(frustum.Bottom, offset);
            Top = new Plane(frustum.Top, offset);
            Near = new Plane(frustum.Near, offset);
            Far = new Plane(frustum.Far, offset);
        }

        public Plane Left { get; }

        public Plane Right { get; }

        public Plane Bottom { get; }

        public Plane Top { get; }

        public Plane Near { get; }

        public Plane Far { get; }

        private Plane[] Planes => new[] { Near, Far, Left, Right, Top, Bottom };

        /// <summary>
        /// False only when the sphere lies wholly behind one of the planes; a sphere near a corner
        /// outside the frustum may still count as intersecting.
        /// </summary>
        public bool Intersects(Sphere sphere)
        {
            foreach (var plane in Planes)
            {
                if (sphere.Center.DistanceTo(plane) < -sphere.Radius)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// False only when all eight corners of the box lie behind one of the planes; a box near a
        /// corner outside the frustum may still count as intersecting.
        /// </summary>
        public bool Intersects(BoundingBox box)
        {
            foreach (var plane in Planes)
            {
                if (box.All(corner => corner.DistanceTo(plane) < 0))
                    return false;
            }

            return true;
        }
    }
}
