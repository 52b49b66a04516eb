// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Material, the WPF-side material that wraps a MaterialCore.
using System.Windows;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Material : Freezable
    {
        private MaterialCore core;

        protected Material()
        {
        }

        protected Material(MaterialCore core)
        {
            this.core = core;
        }

        /// <summary>The renderer-side material that holds the values.</summary>
        public MaterialCore Core => core ?? (core = OnCreateCore());

        protected abstract MaterialCore OnCreateCore();

        public static implicit operator MaterialCore(Material material)
        {
            return material?.Core;
        }
    }
}
