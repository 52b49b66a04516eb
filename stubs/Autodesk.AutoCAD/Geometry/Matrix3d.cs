// Stand-in for Autodesk AutoCAD (a CAD host): a 4x4 affine transform, applied to column vectors.
using System;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        // Row-major; null stands for the identity, so default(Matrix3d) is the identity too.
        private readonly double[] m;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
            {
                throw new ArgumentException("A Matrix3d takes 16 values.", nameof(data));
            }

            m = (double[])data.Clone();
        }

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public static Matrix3d Displacement(Vector3d vector) =>
            new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var x = Vector3d.XAxis.RotateBy(angle, axis);
            var y = new Vector3d(0, 1, 0).RotateBy(angle, axis);
            var z = Vector3d.ZAxis.RotateBy(angle, axis);
            var rotation = new Matrix3d(new double[] { x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0, 0, 0, 0, 1 });
            return Displacement(new Vector3d(center.X, center.Y, center.Z)) * rotation *
                   Displacement(new Vector3d(-center.X, -center.Y, -center.Z));
        }

        public double this[int row, int column] => m == null ? (row == column ? 1.0 : 0.0) : m[row * 4 + column];

        internal Point3d Transform(double x, double y, double z, double w)
        {
            return new Point3d(
                this[0, 0] * x + this[0, 1] * y + this[0, 2] * z + this[0, 3] * w,
                this[1, 0] * x + this[1, 1] * y + this[1, 2] * z + this[1, 3] * w,
                this[2, 0] * x + this[2, 1] * y + this[2, 2] * z + this[2, 3] * w);
        }

        /// <summary>
        /// a * b applies b first, then a.
        /// </summary>
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (var i = 0; i < 4; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (var k = 0; k < 4; k++)
                    {
                        sum += a[i, k] * b[k, j];
                    }

                    r[i * 4 + j] = sum;
                }
            }

            return new Matrix3d(r);
        }

        public bool Equals(Matrix3d other)
        {
            for (var i = 0; i < 16; i++)
            {
                if (this[i / 4, i % 4] != other[i / 4, i % 4])
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object obj) => obj is Matrix3d other && Equals(other);

        public override int GetHashCode()
        {
            var self = this;
            return Enumerable.Range(0, 16).Aggregate(17, (h, i) => h * 31 + self[i / 4, i % 4].GetHashCode());
        }

        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);

        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);
    }
}
