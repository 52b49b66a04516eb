/*
 * Holds a sphere's center point and radius, set only in the constructor; the radius is not
 * checked.
 */
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Core
{
    public class Sphere
    {
        public Sphere(Point3D center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public Point3D Center { get; private set; }
        public double Radius { get; private set; }
    }
}
