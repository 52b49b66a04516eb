// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): conversions between WPF 3D types and SharpDX types.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using global::SharpDX;
using Color = System.Windows.Media.Color;
using Matrix = global::SharpDX.Matrix;

namespace HelixToolkit.Wpf.SharpDX
{
    public static class VectorExtensions
    {
        public static Vector3 ToVector3(this Point3D point)
        {
            return new Vector3((float)point.X, (float)point.Y, (float)point.Z);
        }

        public static Vector3 ToVector3(this Vector3D vector)
        {
            return new Vector3((float)vector.X, (float)vector.Y, (float)vector.Z);
        }

        /// <summary>The box as a WPF Rect3D (corner and sizes).</summary>
        public static Rect3D ToRect3D(this BoundingBox box)
        {
            return new Rect3D(box.Minimum.ToPoint3D(), (box.Maximum - box.Minimum).ToSize3D());
        }

        public static Size3D ToSize3D(this Vector3 vector)
        {
            return new Size3D(vector.X, vector.Y, vector.Z);
        }

        public static Point3D ToPoint3D(this Vector3 vector)
        {
            return new Point3D(vector.X, vector.Y, vector.Z);
        }

        public static Vector3D ToVector3D(this Vector3 vector)
        {
            return new Vector3D(vector.X, vector.Y, vector.Z);
        }

        /// <summary>Channels scaled from 0..255 to 0..1.</summary>
        public static Color4 ToColor4(this Color color)
        {
            return new Color4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        /// <summary>Both types keep the translation in the fourth row.</summary>
        public static Matrix ToMatrix(this Matrix3D m)
        {
            return new Matrix(
                (float)m.M11, (float)m.M12, (float)m.M13, (float)m.M14,
                (float)m.M21, (float)m.M22, (float)m.M23, (float)m.M24,
                (float)m.M31, (float)m.M32, (float)m.M33, (float)m.M34,
                (float)m.OffsetX, (float)m.OffsetY, (float)m.OffsetZ, (float)m.M44);
        }

        public static Matrix ToMatrix(this Transform3D transform)
        {
            return transform.Value.ToMatrix();
        }

        public static Matrix3D ToMatrix3D(this Matrix m)
        {
            return new Matrix3D(
                m.M11, m.M12, m.M13, m.M14,
                m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34,
                m.M41, m.M42, m.M43, m.M44);
        }
    }
}
