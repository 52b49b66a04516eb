// Stand-in for HelixToolkit.Wpf: builds a diffuse (plus optional specular) material from a brush.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class MaterialHelper
    {
        /// <summary>
        /// A diffuse material of brush, with a white specular highlight of the given power and
        /// brightness (0-255) when specularPower is above 0; frozen if asked.
        /// </summary>
        public static Material CreateMaterial(Brush brush, double specularPower, byte specularBrightness, bool freeze)
        {
            Material material;
            var diffuse = new DiffuseMaterial(brush);
            if (specularPower > 0)
            {
                var group = new MaterialGroup();
                group.Children.Add(diffuse);
                var specularBrush = new SolidColorBrush(Color.FromRgb(specularBrightness, specularBrightness, specularBrightness));
                group.Children.Add(new SpecularMaterial(specularBrush, specularPower));
                material = group;
            }
            else
            {
                material = diffuse;
            }

            if (freeze && material.CanFreeze)
            {
                material.Freeze();
            }

            return material;
        }
    }
}
