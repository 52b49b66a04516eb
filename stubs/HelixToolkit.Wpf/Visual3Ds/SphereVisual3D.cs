// Stand-in for HelixToolkit.Wpf: a sphere.
using System.Windows;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>A sphere of <see cref="Radius"/> around <see cref="Center"/>.</summary>
    public class SphereVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Point3D), typeof(SphereVisual3D), new UIPropertyMetadata(new Point3D(), GeometryChanged));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            nameof(Radius), typeof(double), typeof(SphereVisual3D), new UIPropertyMetadata(1.0, GeometryChanged));

        /// <summary>
        /// Both divisions are fixed here, whereas HelixToolkit.Wpf's SphereVisual3D exposes
        /// ThetaDiv and PhiDiv as settable dependency properties.
        /// </summary>
        private const int ThetaDiv = 60;
        private const int PhiDiv = 30;

        public Point3D Center
        {
            get => (Point3D)GetValue(CenterProperty);
            set => SetValue(CenterProperty, value);
        }

        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(true, true);
            builder.AddSphere(Center, Radius, ThetaDiv, PhiDiv);
            return builder.ToMesh();
        }
    }
}
