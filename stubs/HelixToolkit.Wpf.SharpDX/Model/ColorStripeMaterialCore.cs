// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): ColorStripeMaterialCore, colour stripes along X and Y.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX.Model
{
    public class ColorStripeMaterialCore : MaterialCore
    {
        private Color4Collection colorStripeX;
        private Color4Collection colorStripeY;
        private Color4 diffuseColor = Color.White;

        public Color4Collection ColorStripeX
        {
            get { return colorStripeX; }
            set { Set(ref colorStripeX, value); }
        }

        public Color4Collection ColorStripeY
        {
            get { return colorStripeY; }
            set { Set(ref colorStripeY, value); }
        }

        public Color4 DiffuseColor
        {
            get { return diffuseColor; }
            set { Set(ref diffuseColor, value); }
        }
    }
}
