// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): elements that show a geometry (meshes, lines, billboards).
using System.Windows;
using System.Windows.Media;
using global::SharpDX;
using Color = System.Windows.Media.Color;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class GeometryModel3D : Element3D
    {
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            nameof(Geometry), typeof(Geometry3D), typeof(GeometryModel3D), new PropertyMetadata(null));

        public Geometry3D Geometry
        {
            get { return (Geometry3D)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        /// <summary>
        /// In this stub DepthBias is a plain property, unlike the library, where it is a dependency
        /// property; here it cannot be a binding target and raises no change notice.
        /// </summary>
        public int DepthBias { get; set; }

        /// <summary>The geometry's box; empty without geometry.</summary>
        public override BoundingBox Bounds => Geometry?.Bound ?? new BoundingBox();
    }

    public abstract class MaterialGeometryModel3D : GeometryModel3D
    {
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(
            nameof(Material), typeof(Material), typeof(MaterialGeometryModel3D), new PropertyMetadata(null));

        public Material Material
        {
            get { return (Material)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }

        public bool IsTransparent { get; set; }
    }

    public class MeshGeometryModel3D : MaterialGeometryModel3D
    {
        public global::SharpDX.Direct3D11.FillMode FillMode { get; set; } = global::SharpDX.Direct3D11.FillMode.Solid;
    }

    public class LineGeometryModel3D : GeometryModel3D
    {
        public Color Color { get; set; } = Colors.Black;

        public double Thickness { get; set; } = 1.0;
    }

    public class BillboardTextModel3D : GeometryModel3D
    {
    }
}
