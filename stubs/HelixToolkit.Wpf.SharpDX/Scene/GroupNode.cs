// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): GroupNode, a scene node holding child nodes.
using System.Collections.Generic;

namespace HelixToolkit.Wpf.SharpDX.Model.Scene
{
    public class GroupNode : SceneNode
    {
        private readonly List<SceneNode> items = new List<SceneNode>();

        public IList<SceneNode> Items => items;
    }
}
