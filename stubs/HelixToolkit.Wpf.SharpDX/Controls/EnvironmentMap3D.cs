// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): EnvironmentMap3D, the sky box element.
namespace HelixToolkit.Wpf.SharpDX
{
    public class EnvironmentMap3D : Element3D
    {
        public TextureModel Texture { get; set; }
    }
}
