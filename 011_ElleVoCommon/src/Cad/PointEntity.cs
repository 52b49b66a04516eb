/*
 * Represents a single point with a default thickness of one. Its bounds are a zero-size rectangle
 * at Origin, and it adds nothing drawable because GetGeometry returns Geometry.Empty.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Cad
{
    public class PointEntity : AutoCadEntity
    {
        public static PointEntity Create(double x, double y)
        {
            var result = new PointEntity
            {
                Origin = new Point(x, y),
                Thickness = 1
            };

            result.Bounds = new Rect(result.Origin, result.Origin);

            return result;
        }

        public Point Origin { get; set; }

        public double Thickness { get; set; }

        public override Geometry GetGeometry(Point layerOrigin)
        {
            return Geometry.Empty;
        }
    }
}
