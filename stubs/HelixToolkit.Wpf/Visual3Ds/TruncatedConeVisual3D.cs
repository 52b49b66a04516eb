// Stand-in for HelixToolkit.Wpf: a truncated cone (a cone with the default top radius of 0).
using System.Windows;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A cone from <see cref="Origin"/> along <see cref="Normal"/>, <see cref="Height"/> long, of
    /// <see cref="BaseRadius"/> at the origin and <see cref="TopRadius"/> at the top, both ends capped.
    /// </summary>
    public class TruncatedConeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register(
            nameof(Origin), typeof(Point3D), typeof(TruncatedConeVisual3D), new UIPropertyMetadata(new Point3D(), GeometryChanged));

        public static readonly DependencyProperty NormalProperty = DependencyProperty.Register(
            nameof(Normal), typeof(Vector3D), typeof(TruncatedConeVisual3D), new UIPropertyMetadata(new Vector3D(0, 0, 1), GeometryChanged));

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(
            nameof(Height), typeof(double), typeof(TruncatedConeVisual3D), new UIPropertyMetadata(2.0, GeometryChanged));

        public static readonly DependencyProperty BaseRadiusProperty = DependencyProperty.Register(
            nameof(BaseRadius), typeof(double), typeof(TruncatedConeVisual3D), new UIPropertyMetadata(1.0, GeometryChanged));

        public static readonly DependencyProperty TopRadiusProperty = DependencyProperty.Register(
            nameof(TopRadius), typeof(double), typeof(TruncatedConeVisual3D), new UIPropertyMetadata(0.0, GeometryChanged));

        /// <summary>
        /// The division count is fixed here and both caps are always drawn, whereas
        /// HelixToolkit.Wpf makes ThetaDiv, BaseCap and TopCap settable dependency properties.
        /// </summary>
        private const int ThetaDiv = 35;

        public Point3D Origin
        {
            get => (Point3D)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }

        public Vector3D Normal
        {
            get => (Vector3D)GetValue(NormalProperty);
            set => SetValue(NormalProperty, value);
        }

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public double BaseRadius
        {
            get => (double)GetValue(BaseRadiusProperty);
            set => SetValue(BaseRadiusProperty, value);
        }

        public double TopRadius
        {
            get => (double)GetValue(TopRadiusProperty);
            set => SetValue(TopRadiusProperty, value);
        }

        protected override MeshGeometry3D Tessellate()
        {
            if (Normal.LengthSquared <= 0)
            {
                return null;
            }

            var builder = new MeshBuilder(true, true);
            builder.AddCone(Origin, Normal, BaseRadius, TopRadius, Height, true, true, ThetaDiv);
            return builder.ToMesh();
        }
    }
}
