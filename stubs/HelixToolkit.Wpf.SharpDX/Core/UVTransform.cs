// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): UVTransform, the texture coordinate transform of a material.
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public struct UVTransform
    {
        public static readonly UVTransform Identity = new UVTransform(0, Vector2.One, Vector2.Zero);

        public UVTransform(float rotation, Vector2 scaling, Vector2 translation)
        {
            Rotation = rotation;
            Scaling = scaling;
            Translation = translation;
        }

        public float Rotation { get; set; }

        public Vector2 Scaling { get; set; }

        public Vector2 Translation { get; set; }
    }
}
