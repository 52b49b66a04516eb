/*
 * An immutable tube described by a name, a diameter, a colour and a path of 3D points, all set
 * once in the constructor.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3DX.Data.Cesium
{
    public class StaticTube
    {
        public StaticTube(string name, double diameter, Color color, IEnumerable<Point3D> points)
        {
            Name = name;
            Diameter = diameter;
            Color = color;
            // ToArray enumerates the input once and keeps its own array, so later changes to the
            // source sequence do not reach Points.
            Points = new ReadOnlyCollection<Point3D>(points.ToArray());
        }

        public string Name { get; }

        public double Diameter { get; }

        public Color Color { get; }

        public ReadOnlyCollection<Point3D> Points { get; }
    }
}
