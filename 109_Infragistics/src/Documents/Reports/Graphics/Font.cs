using System.IO;
using Infragistics.Documents.Reports.PDF;

namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// A font: family, size in points and style, with the font file's data when the report embeds it.
	/// </summary>
	internal class Font
	{
		public Font(string name, float size)
			: this(name, size, FontStyle.Regular, null)
		{
		}

		public Font(string name, float size, FontStyle style)
			: this(name, size, style, null)
		{
		}

		public Font(string name, float size, FontStyle style, byte[] data)
		{
			Name = name;
			Size = size;
			Style = style;
			Data = data != null && data.Length > 0 ? data : null;
			if (Data != null)
			{
				FontResolver.Register(name, style, Data);
			}
		}

		public string Name { get; }

		public float Size { get; }

		public FontStyle Style { get; set; }

		/// <summary>
		/// The TrueType data the report supplied, or null for a font found by its family name.
		/// </summary>
		public byte[] Data { get; }

		public bool Bold
		{
			get { return (Style & FontStyle.Bold) != 0; }
		}

		public bool Italic
		{
			get { return (Style & FontStyle.Italic) != 0; }
		}

		public bool Underline
		{
			get { return (Style & FontStyle.Underline) != 0; }
			set { Style = value ? Style | FontStyle.Underline : Style & ~FontStyle.Underline; }
		}

		/// <summary>
		/// The font file: the supplied data, or the file the family resolves to.
		/// </summary>
		public Stream ToStream()
		{
			return new MemoryStream(Data ?? FontResolver.GetFontFile(Name, Bold, Italic), false);
		}
	}
}
