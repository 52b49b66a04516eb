/*
 * Holds a center point and radius that are fixed after construction; the radius is not checked.
 */
namespace ElleVo.Maps3D.Lib3D.Core
{
    using System.Windows.Media.Media3D;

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
