// Stand-in for Autodesk AutoCAD (a CAD host): a 3D point.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        /// <summary>
        /// Applies the full transform, translation included.
        /// </summary>
        public Point3d TransformBy(Matrix3d leftSide)
        {
            return leftSide.Transform(X, Y, Z, 1.0);
        }

        public override string ToString() => $"({X},{Y},{Z})";
    }
}
