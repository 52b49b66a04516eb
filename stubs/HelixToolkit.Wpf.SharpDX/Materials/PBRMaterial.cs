// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PBRMaterial, a physically based material.
using System.Windows;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    public class PBRMaterial : Material
    {
        public PBRMaterial()
        {
        }

        public PBRMaterial(PBRMaterialCore core)
            : base(core)
        {
        }

        public Color4 AlbedoColor
        {
            get { return ((PBRMaterialCore)Core).AlbedoColor; }
            set { ((PBRMaterialCore)Core).AlbedoColor = value; }
        }

        protected override MaterialCore OnCreateCore()
        {
            return new PBRMaterialCore();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PBRMaterial();
        }

        public static implicit operator PBRMaterial(PBRMaterialCore core)
        {
            return core == null ? null : new PBRMaterial(core);
        }
    }
}
