// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): HelixToolkitScene, the node tree an importer returns.
using HelixToolkit.Wpf.SharpDX.Model.Scene;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class HelixToolkitScene
    {
        public HelixToolkitScene(SceneNode root)
        {
            Root = root;
        }

        public SceneNode Root { get; }
    }
}
