// Stand-in for HelixToolkit.Wpf: a flat rectangle.
using System.Windows;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A rectangle centred on <see cref="Origin"/>, facing <see cref="Normal"/>, <see cref="Length"/>
    /// along <see cref="LengthDirection"/> and <see cref="Width"/> across it.
    /// </summary>
    public class RectangleVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty OriginProperty = DependencyProperty.Register(
            nameof(Origin), typeof(Point3D), typeof(RectangleVisual3D), new UIPropertyMetadata(new Point3D(), GeometryChanged));

        public static readonly DependencyProperty NormalProperty = DependencyProperty.Register(
            nameof(Normal), typeof(Vector3D), typeof(RectangleVisual3D), new UIPropertyMetadata(new Vector3D(0, 0, 1), GeometryChanged));

        public static readonly DependencyProperty LengthDirectionProperty = DependencyProperty.Register(
            nameof(LengthDirection), typeof(Vector3D), typeof(RectangleVisual3D), new UIPropertyMetadata(new Vector3D(1, 0, 0), GeometryChanged));

        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
            nameof(Length), typeof(double), typeof(RectangleVisual3D), new UIPropertyMetadata(10.0, GeometryChanged));

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
            nameof(Width), typeof(double), typeof(RectangleVisual3D), new UIPropertyMetadata(10.0, GeometryChanged));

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

        public Vector3D LengthDirection
        {
            get => (Vector3D)GetValue(LengthDirectionProperty);
            set => SetValue(LengthDirectionProperty, value);
        }

        public double Length
        {
            get => (double)GetValue(LengthProperty);
            set => SetValue(LengthProperty, value);
        }

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        protected override MeshGeometry3D Tessellate()
        {
            var normal = Normal;
            var lengthDirection = LengthDirection;
            normal.Normalize();

            // The length direction is made perpendicular to the normal.
            lengthDirection -= Vector3D.DotProduct(lengthDirection, normal) * normal;
            if (lengthDirection.LengthSquared <= 0 || double.IsNaN(normal.X))
            {
                return null;
            }

            lengthDirection.Normalize();
            var widthDirection = Vector3D.CrossProduct(normal, lengthDirection);
            var l = lengthDirection * (Length / 2);
            var w = widthDirection * (Width / 2);
            var o = Origin;

            // This stub always builds one undivided quad, whereas HelixToolkit.Wpf's
            // RectangleVisual3D also has DivLength and DivWidth properties that split the
            // rectangle into a grid.
            var builder = new MeshBuilder(true, true);
            builder.AddQuad(o - l - w, o + l - w, o + l + w, o - l + w);
            return builder.ToMesh();
        }
    }
}
