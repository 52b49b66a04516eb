// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PBRMaterial, a physically based material.
using System.Windows;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// This stub exposes no albedo or other values, unlike the library's PBRMaterial.
    /// </summary>
    public class PBRMaterial : Material
    {
        public PBRMaterial()
        {
        }

        public PBRMaterial(PBRMaterialCore core)
            : base(core)
        {
        }

        protected override MaterialCore OnCreateCore()
        {
            return new PBRMaterialCore();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new PBRMaterial();
        }
    }
}
