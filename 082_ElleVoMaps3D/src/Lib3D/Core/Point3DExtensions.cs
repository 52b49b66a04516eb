/*
 * Distance helpers for points against another point, a BoundingBox, or a Plane.
 */
namespace ElleVo.Maps3D.Lib3D.Core
{
    using System;
    using System.Windows.Media.Media3D;

    public static class Point3DExtensions
    {
        public static double DistanceTo(this Point3D point1, Point3D point2)
        {
            var dx = point1.X - point2.X;
            var dy = point1.Y - point2.Y;
            var dz = point1.Z - point2.Z;

            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static double DistanceTo(this Point3D point, BoundingBox box)
        {
            // On each axis the gap is the distance outside the box on that side, or 0 when the
            // coordinate lies between min and max. Example: X = 12 with MinX 0 and MaxX 10 gives
            // max(-12, max(0, 2)) = 2.
            var dx = Math.Max(box.MinX - point.X, Math.Max(0.0, point.X - box.MaxX));
            var dy = Math.Max(box.MinY - point.Y, Math.Max(0.0, point.Y - box.MaxY));
            var dz = Math.Max(box.MinZ - point.Z, Math.Max(0.0, point.Z - box.MaxZ));

            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// The result is signed: positive on the side the normal points to. It is a true distance
        /// because Plane normalizes its coefficients.
        /// </summary>
        public static double DistanceTo(this Point3D point, Plane plane) => plane.A * point.X + plane.B * point.Y + plane.C * point.Z + plane.D;
    }
}
