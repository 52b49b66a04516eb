// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PBRMaterialCore, a physically based material.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class PBRMaterialCore : MaterialCore
    {
        private Color4 albedoColor = Color.White;
        private float metallicFactor;
        private float roughnessFactor;

        public Color4 AlbedoColor
        {
            get { return albedoColor; }
            set { Set(ref albedoColor, value); }
        }

        public float MetallicFactor
        {
            get { return metallicFactor; }
            set { Set(ref metallicFactor, value); }
        }

        public float RoughnessFactor
        {
            get { return roughnessFactor; }
            set { Set(ref roughnessFactor, value); }
        }
    }
}
