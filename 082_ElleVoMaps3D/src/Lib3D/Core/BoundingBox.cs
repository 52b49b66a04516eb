/*
 * An axis-aligned box held as six min/max values that can be enumerated as its eight corner
 * points. The constructor stores the values as given. It does not check that each minimum is at
 * most its maximum. It also accepts NaN, which tiles pass for Z when they have no heights.
 */
namespace ElleVo.Maps3D.Lib3D.Core
{
    using System.Collections;
    using System.Collections.Generic;

    using ElleVo.Maps3D.Lib3D.Elevation;

    using System.Windows.Media.Media3D;

    public class BoundingBox : IEnumerable<Point3D>
    {
        public BoundingBox(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
            MinZ = minZ;
            MaxZ = maxZ;
        }

        public double MinX { get; private set; }

        public double MaxX { get; private set; }

        public double MinY { get; private set; }

        public double MaxY { get; private set; }

        public double MinZ { get; private set; }

        public double MaxZ { get; private set; }

        /// <summary>
        /// Yields the corners in a fixed order with X varying fastest, then Y, then Z. For example,
        /// the first two corners differ only in X, and the last four use MaxZ.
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

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
