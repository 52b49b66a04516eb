// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): SceneNode, a node of an imported scene with its local matrix.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX.Model.Scene
{
    public class SceneNode
    {
        /// <summary>The node's transform relative to its parent.</summary>
        public Matrix ModelMatrix { get; set; } = Matrix.Identity;
    }
}
