// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): DiffuseMaterial, a flat-lit colour or texture material.
using System.Windows;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    public class DiffuseMaterial : Material
    {
        public DiffuseMaterial()
        {
        }

        public DiffuseMaterial(DiffuseMaterialCore core)
            : base(core)
        {
        }

        private DiffuseMaterialCore DiffuseCore => (DiffuseMaterialCore)Core;

        public Color4 DiffuseColor
        {
            get { return DiffuseCore.DiffuseColor; }
            set { DiffuseCore.DiffuseColor = value; }
        }

        protected override MaterialCore OnCreateCore()
        {
            return new DiffuseMaterialCore();
        }

        /// <summary>
        /// Clones get a fresh core with default values here; the library copies its dependency
        /// properties.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DiffuseMaterial();
        }
    }
}
