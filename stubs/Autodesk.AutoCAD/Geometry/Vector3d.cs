// Stand-in for Autodesk AutoCAD (a CAD host): a 3D vector.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);

        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector3d MultiplyBy(double value) => new Vector3d(X * value, Y * value, Z * value);

        public Vector3d GetNormal()
        {
            var length = Length;
            return new Vector3d(X / length, Y / length, Z / length);
        }

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

        public Vector3d CrossProduct(Vector3d v) =>
            new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        /// <summary>
        /// Rotates counterclockwise by angle (radians) about the given axis (Rodrigues' formula).
        /// </summary>
        public Vector3d RotateBy(double angle, Vector3d axis)
        {
            var k = axis.GetNormal();
            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            var cross = k.CrossProduct(this);
            var dot = k.DotProduct(this);
            return new Vector3d(
                X * cos + cross.X * sin + k.X * dot * (1 - cos),
                Y * cos + cross.Y * sin + k.Y * dot * (1 - cos),
                Z * cos + cross.Z * sin + k.Z * dot * (1 - cos));
        }

        /// <summary>
        /// Applies the transform without its translation.
        /// </summary>
        public Vector3d TransformBy(Matrix3d leftSide)
        {
            var p = leftSide.Transform(X, Y, Z, 0.0);
            return new Vector3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// Angle from this vector to the other, 0 to 2π, counterclockwise seen from the tip of the
        /// reference normal.
        /// </summary>
        public double GetAngleTo(Vector3d vector, Vector3d referenceVector)
        {
            var cross = CrossProduct(vector);
            var angle = Math.Atan2(cross.Length, DotProduct(vector));
            if (cross.DotProduct(referenceVector) < 0)
            {
                angle = 2 * Math.PI - angle;
            }

            return angle;
        }

        public override string ToString() => $"({X},{Y},{Z})";
    }
}
