using System;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Core
{
	public static class Point3DExtensions
	{
		public static double DistanceTo(this Point3D point1, Point3D point2)
		{
			var deltaX = point1.X - point2.X;
			var deltaY = point1.Y - point2.Y;
			var deltaZ = point1.Z - point2.Z;
			return Math.Sqrt(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ);
		}

        /// <returns>Zero when point is within the box, otherwise point distance to the nearest <paramref name="box"/> surface.</returns>
        public static double DistanceTo(this Point3D point, BoundingBox box)
        {
            // Each axis term is how far the point lies outside that slab, zero inside; for X=5 and
            // box X 0..2 this is 3, for X=-1 it is 1.
            var deltaX = Math.Max(box.MinX - point.X, Math.Max(0, point.X - box.MaxX));
            var deltaY = Math.Max(box.MinY - point.Y, Math.Max(0, point.Y - box.MaxY));
            var deltaZ = Math.Max(box.MinZ - point.Z, Math.Max(0, point.Z - box.MaxZ));
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ);
        }

        /// <returns>The greater the returned value is (i.e. more positive), the more the point is in the inner halfspace of the plane.</returns>
        public static double SignedDistanceTo(this Point3D point, Plane plane)
        {
            // This is a true distance only when (A, B, C) has unit length; otherwise it is scaled
            // by that length.
            return plane.A * point.X + plane.B * point.Y + plane.C * point.Z + plane.D;
        }
    }
}
