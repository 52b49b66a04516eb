// Stand-in for HelixToolkit.Wpf: the base of the mesh visuals, rebuilding its GeometryModel3D when a property changes.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A visual holding one <see cref="GeometryModel3D"/> (<see cref="Model"/>) whose mesh comes from
    /// <see cref="Tessellate"/>. Changes to the geometry properties rebuild the mesh at once, or at
    /// <see cref="EndEdit"/> when made between <see cref="BeginEdit"/> and <see cref="EndEdit"/>.
    /// </summary>
    public abstract class MeshElement3D : ModelVisual3D
    {
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register(
            nameof(Material), typeof(Material), typeof(MeshElement3D),
            new UIPropertyMetadata(CreateDefaultMaterial(), MaterialChanged));

        public static readonly DependencyProperty BackMaterialProperty = DependencyProperty.Register(
            nameof(BackMaterial), typeof(Material), typeof(MeshElement3D), new UIPropertyMetadata(null, MaterialChanged));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            nameof(Fill), typeof(Brush), typeof(MeshElement3D), new UIPropertyMetadata(null, FillChanged));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            nameof(Visible), typeof(bool), typeof(MeshElement3D), new UIPropertyMetadata(true, GeometryChanged));

        private int editLevel;
        private bool isChanged;

        protected MeshElement3D()
        {
            Model = new GeometryModel3D { Material = Material, BackMaterial = BackMaterial };
            Content = Model;

            // Builds the mesh of the default values; the geometry properties rebuild it on change.
            UpdateModel();
        }

        /// <summary>The model holding the mesh and the materials.</summary>
        public GeometryModel3D Model { get; }

        public Material Material
        {
            get => (Material)GetValue(MaterialProperty);
            set => SetValue(MaterialProperty, value);
        }

        public Material BackMaterial
        {
            get => (Material)GetValue(BackMaterialProperty);
            set => SetValue(BackMaterialProperty, value);
        }

        /// <summary>A brush that sets <see cref="Material"/> to a diffuse material of it.</summary>
        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        /// <summary>When false, the model holds no mesh.</summary>
        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        /// <summary>Holds back mesh rebuilds until the matching <see cref="EndEdit"/>.</summary>
        public void BeginEdit()
        {
            editLevel++;
        }

        public void EndEdit()
        {
            if (editLevel > 0)
            {
                editLevel--;
            }

            if (editLevel == 0 && isChanged)
            {
                UpdateModel();
            }
        }

        /// <summary>Rebuilds the mesh and applies the materials.</summary>
        public void UpdateModel()
        {
            isChanged = false;
            Model.Material = Material;
            Model.BackMaterial = BackMaterial;
            Model.Geometry = Visible ? Tessellate() : null;
        }

        /// <summary>Builds the mesh from the current property values.</summary>
        protected abstract MeshGeometry3D Tessellate();

        /// <summary>Property-changed callback for the geometry properties of derived visuals.</summary>
        protected static void GeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MeshElement3D)d).OnGeometryChanged();
        }

        private void OnGeometryChanged()
        {
            if (editLevel > 0)
            {
                isChanged = true;
                return;
            }

            UpdateModel();
        }

        private static Material CreateDefaultMaterial()
        {
            var material = new DiffuseMaterial(Brushes.Blue);
            material.Freeze();
            return material;
        }

        private static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (MeshElement3D)d;
            element.Model.Material = element.Material;
            element.Model.BackMaterial = element.BackMaterial;
        }

        private static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (MeshElement3D)d;
            element.Material = e.NewValue is Brush brush ? new DiffuseMaterial(brush) : null;
        }
    }
}
