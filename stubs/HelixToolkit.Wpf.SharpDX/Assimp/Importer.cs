// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): the Assimp model importer. No Assimp library is here: the file is read by the HelixToolkit.Wpf stand-in's ModelImporter (OBJ, STL) and its model becomes the scene.
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;
using HelixToolkit.Wpf.SharpDX.Model.Scene;
using Matrix = global::SharpDX.Matrix;

namespace HelixToolkit.Wpf.SharpDX.Assimp
{
    public class Importer
    {
        /// <summary>
        /// The model's groups become group nodes and its meshes mesh nodes, each with its own
        /// transform as its model matrix; a mesh's material is the colour of its diffuse brush.
        /// A format that ModelImporter does not read throws.
        /// </summary>
        public HelixToolkitScene Load(string filePath)
        {
            var root = new GroupNode();
            AddNode(new HelixToolkit.Wpf.ModelImporter().Load(filePath), root);
            return new HelixToolkitScene(root);
        }

        private static void AddNode(Model3D model, GroupNode parent)
        {
            var matrix = model.Transform?.Value.ToMatrix() ?? Matrix.Identity;
            switch (model)
            {
                case Model3DGroup group:
                    var groupNode = new GroupNode { ModelMatrix = matrix };
                    foreach (var child in group.Children)
                    {
                        AddNode(child, groupNode);
                    }

                    parent.Items.Add(groupNode);
                    break;
                case System.Windows.Media.Media3D.GeometryModel3D geometryModel when geometryModel.Geometry is System.Windows.Media.Media3D.MeshGeometry3D mesh:
                    parent.Items.Add(new MeshNode
                    {
                        ModelMatrix = matrix,
                        Geometry = new MeshGeometry3D
                        {
                            Positions = new Vector3Collection(mesh.Positions.Select(p => p.ToVector3())),
                            TriangleIndices = new IntCollection(mesh.TriangleIndices),
                            Normals = mesh.Normals.Count > 0 ? new Vector3Collection(mesh.Normals.Select(n => n.ToVector3())) : null,
                            TextureCoordinates = mesh.TextureCoordinates.Count > 0
                                ? new Vector2Collection(mesh.TextureCoordinates.Select(t => new Vector2((float)t.X, (float)t.Y)))
                                : null,
                        },
                        Material = new PhongMaterialCore { DiffuseColor = DiffuseColor(geometryModel.Material).ToColor4() },
                    });
                    break;
            }
        }

        private static System.Windows.Media.Color DiffuseColor(System.Windows.Media.Media3D.Material material)
        {
            switch (material)
            {
                case System.Windows.Media.Media3D.DiffuseMaterial diffuse when diffuse.Brush is SolidColorBrush brush:
                    return brush.Color;
                case MaterialGroup group:
                    return group.Children.OfType<System.Windows.Media.Media3D.DiffuseMaterial>().Select(d => d.Brush).OfType<SolidColorBrush>()
                        .Select(b => b.Color).DefaultIfEmpty(Colors.Gray).First();
                default:
                    return Colors.Gray;
            }
        }
    }
}
