// Stand-in for HelixToolkit.Wpf: ready-made diffuse materials in plain colours.
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Only Red and White here; HelixToolkit has more.
    /// </summary>
    public static class Materials
    {
        public static readonly Material Red = Create(Colors.Red);

        public static readonly Material White = Create(Colors.White);

        private static Material Create(Color color)
        {
            var material = new DiffuseMaterial(new SolidColorBrush(color));
            material.Freeze();
            return material;
        }
    }
}
