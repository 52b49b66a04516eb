using SDrawing = System.Drawing;

namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// A colour with alpha, red, green and blue from 0 to 255.
	/// </summary>
	internal class Color
	{
		public Color(byte a, byte r, byte g, byte b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}

		public Color(byte r, byte g, byte b)
			: this(255, r, g, b)
		{
		}

		public Color(SDrawing.Color color)
			: this(color.A, color.R, color.G, color.B)
		{
		}

		public byte A { get; }

		public byte R { get; }

		public byte G { get; }

		public byte B { get; }

		/// <summary>
		/// .Net specific - returns the native colour.
		/// </summary>
		internal SDrawing.Color ToNative()
		{
			return SDrawing.Color.FromArgb(A, R, G, B);
		}

		public override bool Equals(object obj)
		{
			var other = obj as Color;
			return other != null && other.A == A && other.R == R && other.G == G && other.B == B;
		}

		public override int GetHashCode()
		{
			return (A << 24) | (R << 16) | (G << 8) | B;
		}
	}
}
