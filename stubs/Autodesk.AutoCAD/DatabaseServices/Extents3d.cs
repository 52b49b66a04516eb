// Stand-in for Autodesk AutoCAD (a CAD host): an axis-aligned box.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }

        public Point3d MaxPoint { get; private set; }

        public void AddExtents(Extents3d src)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, src.MinPoint.X), Math.Min(MinPoint.Y, src.MinPoint.Y), Math.Min(MinPoint.Z, src.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, src.MaxPoint.X), Math.Max(MaxPoint.Y, src.MaxPoint.Y), Math.Max(MaxPoint.Z, src.MaxPoint.Z));
        }

        public void AddPoint(Point3d point)
        {
            AddExtents(new Extents3d(point, point));
        }
    }
}
