// Stand-in for HelixToolkit.Wpf: a tube of circular section along a path.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A tube of <see cref="Diameter"/> along <see cref="Path"/>, with <see cref="ThetaDiv"/> points
    /// around its section.
    /// </summary>
    public class TubeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
            nameof(Path), typeof(Point3DCollection), typeof(TubeVisual3D), new UIPropertyMetadata(null, GeometryChanged));

        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register(
            nameof(Diameter), typeof(double), typeof(TubeVisual3D), new UIPropertyMetadata(1.0, GeometryChanged));

        public static readonly DependencyProperty ThetaDivProperty = DependencyProperty.Register(
            nameof(ThetaDiv), typeof(int), typeof(TubeVisual3D), new UIPropertyMetadata(36, GeometryChanged));

        public static readonly DependencyProperty IsPathClosedProperty = DependencyProperty.Register(
            nameof(IsPathClosed), typeof(bool), typeof(TubeVisual3D), new UIPropertyMetadata(false, GeometryChanged));

        public static readonly DependencyProperty IsSectionClosedProperty = DependencyProperty.Register(
            nameof(IsSectionClosed), typeof(bool), typeof(TubeVisual3D), new UIPropertyMetadata(true, GeometryChanged));

        public Point3DCollection Path
        {
            get => (Point3DCollection)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        public double Diameter
        {
            get => (double)GetValue(DiameterProperty);
            set => SetValue(DiameterProperty, value);
        }

        public int ThetaDiv
        {
            get => (int)GetValue(ThetaDivProperty);
            set => SetValue(ThetaDivProperty, value);
        }

        /// <summary>When true, the last point of the path joins the first.</summary>
        public bool IsPathClosed
        {
            get => (bool)GetValue(IsPathClosedProperty);
            set => SetValue(IsPathClosedProperty, value);
        }

        /// <summary>When true, the section goes all the way round; when false, one strip is left open.</summary>
        public bool IsSectionClosed
        {
            get => (bool)GetValue(IsSectionClosedProperty);
            set => SetValue(IsSectionClosedProperty, value);
        }

        protected override MeshGeometry3D Tessellate()
        {
            var path = Path;
            if (path == null || path.Count < 2)
            {
                return null;
            }

            var builder = new MeshBuilder(true, true);
            builder.AddTube(path, Diameter, ThetaDiv, IsPathClosed, IsSectionClosed);
            return builder.ToMesh();
        }
    }
}
