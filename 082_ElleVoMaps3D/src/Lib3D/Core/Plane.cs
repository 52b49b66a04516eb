/*
 * A plane ax + by + cz + d = 0 stored with a unit-length normal, so point distances against it
 * come out in world units.
 */
namespace ElleVo.Maps3D.Lib3D.Core
{
    using System;
    using System.Windows.Media.Media3D;

    public class Plane
    {
        public Plane(double a, double b, double c, double d)
        {
            // Example: (0, 0, 2, 4) gives n = 2 and stores (0, 0, 1, 2). A zero normal makes n
            // zero, and the divisions then give NaN or infinity.
            var n = Math.Sqrt(a * a + b * b + c * c);
            A = a / n;
            B = b / n;
            C = c / n;
            D = d / n;
        }

        public Plane(Plane plane, Vector3D offset)
        {
            A = plane.A;
            B = plane.B;
            C = plane.C;
            // Moves the plane by offset. D drops by the normal's dot product with offset, so
            // points shifted by offset keep their old distance.
            D = plane.D - (plane.A * offset.X + plane.B * offset.Y + plane.C * offset.Z);
        }

        public double A { get; private set; }

        public double B { get; private set; }

        public double C { get; private set; }

        public double D { get; private set; }
    }
}
