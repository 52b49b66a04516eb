// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PBRMaterialCore, a physically based material.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class PBRMaterialCore : MaterialCore
    {
        private Color4 albedoColor = Color.White;

        public Color4 AlbedoColor
        {
            get { return albedoColor; }
            set { Set(ref albedoColor, value); }
        }
    }
}
