using System;
using System.IO;
using SDrawing = System.Drawing;
using SImaging = System.Drawing.Imaging;

namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// A raster image placed in a report. Width and Height are in pixels.
	/// </summary>
	internal class Image
	{
		private readonly SDrawing.Image _native;
		private readonly byte[] _encoded;

		/// <summary>
		/// An image from a decoded picture; <paramref name="alpha"/> keeps its transparency, so it is written lossless.
		/// </summary>
		public Image(SDrawing.Image image, bool alpha)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			_native = image;
			Alpha = alpha;
			Width = image.Width;
			Height = image.Height;
		}

		/// <summary>
		/// An image from encoded data (PNG, JPEG, BMP, GIF, TIFF).
		/// </summary>
		public Image(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			using (var copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				_encoded = copy.ToArray();
			}

			using (var decoded = SDrawing.Image.FromStream(new MemoryStream(_encoded)))
			{
				Width = decoded.Width;
				Height = decoded.Height;
				Alpha = SDrawing.Image.IsAlphaPixelFormat(decoded.PixelFormat);
			}
		}

		public int Width { get; }

		public int Height { get; }

		public bool Alpha { get; }

		public ImagePreferences Preferences { get; } = new ImagePreferences();

		/// <summary>
		/// The image encoded for writing: PNG (lossless) when it keeps alpha or has a Flate compressor, otherwise
		/// JPEG data as it came, or JPEG for a decoded picture.
		/// </summary>
		internal byte[] ToBytes()
		{
			bool lossless = Alpha || Preferences.Compressor is FlateCompressor;
			if (_encoded != null && (IsJpeg(_encoded) ? !lossless : IsPng(_encoded)))
			{
				return _encoded;
			}

			SDrawing.Image native = _native ?? SDrawing.Image.FromStream(new MemoryStream(_encoded));
			using (var stream = new MemoryStream())
			{
				native.Save(stream, lossless ? SImaging.ImageFormat.Png : SImaging.ImageFormat.Jpeg);
				return stream.ToArray();
			}
		}

		private static bool IsJpeg(byte[] data)
		{
			return data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
		}

		private static bool IsPng(byte[] data)
		{
			return data.Length > 8 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
		}
	}
}
