// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): PhongMaterial, a Blinn-Phong lit material.
using System.Windows;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    public class PhongMaterial : Material
    {
        public PhongMaterial()
        {
        }

        public PhongMaterial(PhongMaterialCore core)
            : base(core)
        {
        }

        private PhongMaterialCore PhongCore => (PhongMaterialCore)Core;

        public Color4 AmbientColor
        {
            get { return PhongCore.AmbientColor; }
            set { PhongCore.AmbientColor = value; }
        }

        public Color4 DiffuseColor
        {
            get { return PhongCore.DiffuseColor; }
            set { PhongCore.DiffuseColor = value; }
        }

        public Color4 EmissiveColor
        {
            get { return PhongCore.EmissiveColor; }
            set { PhongCore.EmissiveColor = value; }
        }

        public Color4 ReflectiveColor
        {
            get { return PhongCore.ReflectiveColor; }
            set { PhongCore.ReflectiveColor = value; }
        }

        public Color4 SpecularColor
        {
            get { return PhongCore.SpecularColor; }
            set { PhongCore.SpecularColor = value; }
        }

        public TextureModel DiffuseMap
        {
            get { return PhongCore.DiffuseMap; }
            set { PhongCore.DiffuseMap = value; }
        }

        public bool RenderShadowMap
        {
            get { return PhongCore.RenderShadowMap; }
            set { PhongCore.RenderShadowMap = value; }
        }

        protected override MaterialCore OnCreateCore()
        {
            return new PhongMaterialCore();
        }

        /// <summary>
        /// Freezable.Clone copies only dependency properties into this fresh instance, and here the
        /// values sit in the core, so a clone gets default colours; the library keeps them as
        /// dependency properties.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PhongMaterial();
        }
    }
}
