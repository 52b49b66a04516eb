// Stand-in for HelixToolkit.Wpf: an arrow (shaft and cone head) from an origin along a direction.
using System.Windows;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// An arrow from <see cref="Origin"/> to <see cref="Origin"/> + <see cref="Direction"/>, with a
    /// shaft of <see cref="Diameter"/> and a head <see cref="HeadLength"/> long.
    /// </summary>
    public class ArrowVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register(
            nameof(Origin), typeof(Point3D), typeof(ArrowVisual3D), new UIPropertyMetadata(new Point3D(), GeometryChanged));

        public static readonly DependencyProperty DirectionProperty = DependencyProperty.Register(
            nameof(Direction), typeof(Vector3D), typeof(ArrowVisual3D), new UIPropertyMetadata(new Vector3D(0, 0, 10), GeometryChanged));

        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register(
            nameof(Diameter), typeof(double), typeof(ArrowVisual3D), new UIPropertyMetadata(1.0, GeometryChanged));

        public static readonly DependencyProperty HeadLengthProperty = DependencyProperty.Register(
            nameof(HeadLength), typeof(double), typeof(ArrowVisual3D), new UIPropertyMetadata(3.0, GeometryChanged));

        private const int ThetaDiv = 36;

        public Point3D Origin
        {
            get => (Point3D)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }

        public Vector3D Direction
        {
            get => (Vector3D)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        public double Diameter
        {
            get => (double)GetValue(DiameterProperty);
            set => SetValue(DiameterProperty, value);
        }

        public double HeadLength
        {
            get => (double)GetValue(HeadLengthProperty);
            set => SetValue(HeadLengthProperty, value);
        }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(true, true);
            builder.AddArrow(Origin, Origin + Direction, Diameter, HeadLength, ThetaDiv);
            return builder.ToMesh();
        }
    }
}
