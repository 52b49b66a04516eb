// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ColorStripeMaterialCore, colour stripes along X and Y.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class ColorStripeMaterialCore : MaterialCore
    {
        private Color4Collection colorStripeX;

        public Color4Collection ColorStripeX
        {
            get { return colorStripeX; }
            set { Set(ref colorStripeX, value); }
        }
    }
}
