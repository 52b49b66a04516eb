// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): TextureModel, texture data held in memory.
using System.IO;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>A texture, either as raw colours of the given size or as an encoded image stream.</summary>
    public class TextureModel
    {
        public TextureModel(Color4[] colors, int width, int height)
        {
            NonCompressedData = colors;
            Width = width;
            Height = height;
        }

        public TextureModel(Stream stream)
        {
            CompressedStream = stream;
        }

        /// <summary>A texture from an image file, or null when there is no such file.</summary>
        public static TextureModel Create(string filePath)
        {
            return File.Exists(filePath) ? new TextureModel(new MemoryStream(File.ReadAllBytes(filePath))) : null;
        }

        public static TextureModel Create(Stream stream)
        {
            return stream == null ? null : new TextureModel(stream);
        }

        public static implicit operator TextureModel(Stream stream)
        {
            return Create(stream);
        }

        public Color4[] NonCompressedData { get; }

        public Stream CompressedStream { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
