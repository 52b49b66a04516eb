// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ColorStripeMaterial, colours looked up by the texture coordinates.
using System.Windows;
using global::SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX
{
    public class ColorStripeMaterial : Material
    {
        private ColorStripeMaterialCore StripeCore => (ColorStripeMaterialCore)Core;

        public Color4Collection ColorStripeX
        {
            get { return StripeCore.ColorStripeX; }
            set { StripeCore.ColorStripeX = value; }
        }

        protected override MaterialCore OnCreateCore()
        {
            return new ColorStripeMaterialCore();
        }

        /// <summary>
        /// Clones lose ColorStripeX here, because it lives in the core and not in a dependency
        /// property.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ColorStripeMaterial();
        }
    }
}
