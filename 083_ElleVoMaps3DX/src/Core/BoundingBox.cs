using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Core
{
	/// <summary>
	/// A 3D bounding box.
	/// </summary>
	public class BoundingBox : IEnumerable<Point3D>
	{
		/// <summary>
		/// No ordering check is made, so a min larger than its max is stored as given.
		/// </summary>
		public BoundingBox(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
		{
			MinX = minX;
			MaxX = maxX;
			MinY = minY;
			MaxY = maxY;
			MinZ = minZ;
			MaxZ = maxZ;
		}

		/// <summary>
		/// The minimum X.
		/// </summary>
		public double MinX { get; }

		/// <summary>
		/// The maximum X.
		/// </summary>
		public double MaxX { get; }

		/// <summary>
		/// The minimum Y.
		/// </summary>
		public double MinY { get; }

		/// <summary>
		/// The maximum Y.
		/// </summary>
		public double MaxY { get; }

		/// <summary>
		/// The minimum Z.
		/// </summary>
		public double MinZ { get; }

		/// <summary>
		/// The maximum Z.
		/// </summary>
		public double MaxZ { get; }

		/// <summary>
		/// The center point of the box.
		/// </summary>
		public Point3D Center => new Point3D((MinX + MaxX) / 2.0, (MinY + MaxY) / 2.0, (MinZ + MaxZ) / 2.0);

		/// <summary>
		/// Gets an undefined bounding box.
		/// </summary>
		public static readonly BoundingBox Undefined = new BoundingBox(double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

		/// <summary>
		/// Gets whether the bounding box is undefined.
		/// </summary>
		public bool IsUndefined =>
			double.IsNaN(MinX) ||
			double.IsNaN(MinY) ||
			double.IsNaN(MinZ) ||
			double.IsNaN(MaxX) ||
			double.IsNaN(MaxY) ||
			double.IsNaN(MaxZ);

		/// <summary>
		/// Yields the eight corners with X changing fastest, then Y, then Z; callers relying on
		/// corner order depend on this sequence.
		/// </summary>
		public IEnumerator<Point3D> GetEnumerator()
		{
			yield return new Point3D(MinX, MinY, MinZ);
			yield return new Point3D(MaxX, MinY, MinZ);
			yield return new Point3D(MinX, MaxY, MinZ);
			yield return new Point3D(MaxX, MaxY, MinZ);
			yield return new Point3D(MinX, MinY, MaxZ);
			yield return new Point3D(MaxX, MinY, MaxZ);
			yield return new Point3D(MinX, MaxY, MaxZ);
			yield return new Point3D(MaxX, MaxY, MaxZ);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Gets the minimum bounding box enclosing the points in the provided enumerable.
		/// </summary>
		/// <param name="points">The points.</param>
		/// <returns>The bounding box.</returns>
		public static BoundingBox FromPoints(IEnumerable<Point3D> points)
		{
			// Starting min at MaxValue and max at MinValue lets the first point set every bound.
			var minX = double.MaxValue;
			var minY = double.MaxValue;
			var minZ = double.MaxValue;

			var maxX = double.MinValue;
			var maxY = double.MinValue;
			var maxZ = double.MinValue;

			foreach (var point in points)
			{
				if (minX > point.X) minX = point.X;
				if (minY > point.Y) minY = point.Y;
				if (minZ > point.Z) minZ = point.Z;

				if (maxX < point.X) maxX = point.X;
				if (maxY < point.Y) maxY = point.Y;
				if (maxZ < point.Z) maxZ = point.Z;
			}

			// With no points, min stays above max, so an empty input returns Undefined rather than
			// an inverted box.
			if (double.IsNaN(minX) || minX > maxX)
			{
				return Undefined;
			}

			// For (0,0,0) and (2,4,1) this gives X 0..2, Y 0..4, Z 0..1, with Center (1,2,0.5).
			var bounds = new BoundingBox(minX, maxX, minY, maxY, minZ, maxZ);
			return bounds;
		}
	}
}
