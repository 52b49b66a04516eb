using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.MathEx.Geometry
{
    public static partial class Algorithms
    {
        /// <summary>
        /// The points where the ellipse crosses the plane: none when the ellipse lies wholly on
        /// one side (or in a plane parallel to it), one where it touches the plane, else two.
        /// The ellipse is Center + RadiusX cos t AxisX + RadiusY sin t AxisY, with the axes of
        /// its own plane.
        /// </summary>
        public static IList<Point3D> PlaneEllipseInterSection(Ellipse ellipse, Plane plane)
        {
            var points = new List<Point3D>();
            var eq = plane.PlaneEquation;
            var normal = new Vector3D(eq.A, eq.B, eq.C);

            var axisX = ellipse.Plane.AxisX;
            var axisY = ellipse.Plane.AxisY;
            axisX.Normalize();
            axisY.Normalize();

            // Signed plane value along the ellipse: a cos t + b sin t + d.
            var a = ellipse.RadiusX * Vector3D.DotProduct(normal, axisX);
            var b = ellipse.RadiusY * Vector3D.DotProduct(normal, axisY);
            var d = eq.A * ellipse.Center.X + eq.B * ellipse.Center.Y + eq.C * ellipse.Center.Z + eq.D;

            var r = Math.Sqrt(a * a + b * b);
            if (r < Epsilon || Math.Abs(d) > r)
            {
                return points;
            }

            // a cos t + b sin t = r cos(t - phi), so cos(t - phi) = -d / r.
            var phi = Math.Atan2(b, a);
            var delta = Math.Acos(Math.Max(-1.0, Math.Min(1.0, -d / r)));

            points.Add(PointOnEllipse(ellipse, axisX, axisY, phi + delta));
            if (delta > Epsilon)
            {
                points.Add(PointOnEllipse(ellipse, axisX, axisY, phi - delta));
            }

            return points;
        }

        private static Point3D PointOnEllipse(Ellipse ellipse, Vector3D axisX, Vector3D axisY, double t)
        {
            return ellipse.Center + ellipse.RadiusX * Math.Cos(t) * axisX + ellipse.RadiusY * Math.Sin(t) * axisY;
        }
    }
}
