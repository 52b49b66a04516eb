// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): scene lights.
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Light3D : Element3D
    {
        /// <summary>
        /// A plain property here; the library's is a dependency property.
        /// </summary>
        public Color Color { get; set; } = Colors.Gray;
    }

    public class DirectionalLight3D : Light3D
    {
        public Vector3D Direction { get; set; } = new Vector3D(0, 0, -1);
    }
}
