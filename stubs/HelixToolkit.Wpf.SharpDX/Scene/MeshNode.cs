// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): MeshNode, a scene node holding a mesh and its material.
namespace HelixToolkit.Wpf.SharpDX.Model.Scene
{
    public class MeshNode : SceneNode
    {
        public Geometry3D Geometry { get; set; }

        public MaterialCore Material { get; set; }

        public int DepthBias { get; set; }
    }
}
