/*
 * Implements IGraphics on a PDFsharp XGraphics by turning report fonts, pens, brushes and images
 * into PDFsharp objects when they are needed. Fonts are cached per instance by name, size, style
 * and whether the text fits Windows-1252. The same report font can therefore yield two XFonts, one
 * WinAnsi and one Unicode. Images are cached in a dictionary the caller passes in, which can be
 * shared across graphics. A brush that does not come down to a solid colour draws nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Infragistics.Documents.Reports.Graphics;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Infragistics.Documents.Reports.PDF
{
	/// <summary>
	/// Measures and draws a report on a PDFsharp graphics, in points from the page's top left corner. Text that
	/// Windows-1252 can hold is written with that encoding, other text as Unicode.
	/// </summary>
	internal sealed class PdfGraphics : IGraphics
	{
		/// <summary>
		/// Exception fallbacks make any character outside Windows-1252 throw rather than become a
		/// substitute byte; IsAnsi relies on that throw.
		/// </summary>
		private static readonly Encoding Ansi = Encoding.GetEncoding(1252, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);

		private readonly XGraphics _graphics;
		/// <summary>
		/// Keys look like "Arial|10|0|False": name, size, numeric style and the ANSI flag.
		/// </summary>
		private readonly Dictionary<string, XFont> _fonts = new Dictionary<string, XFont>();
		private readonly Dictionary<Image, XImage> _images;

		/// <param name="images">Images already written to the document, so each is written once.</param>
		public PdfGraphics(XGraphics graphics, Dictionary<Image, XImage> images)
		{
			_graphics = graphics;
			_images = images;
		}

		public float MeasureWidth(string text, Graphics.Font font)
		{
			return (float)_graphics.MeasureString(text, GetFont(font, text)).Width;
		}

		public float LineHeight(Graphics.Font font)
		{
			// An empty string always encodes, so the line height always comes from the WinAnsi
			// variant of the font.
			return (float)GetFont(font, string.Empty).GetHeight();
		}

		public void FillRectangle(Brush brush, float x, float y, float width, float height)
		{
			XBrush native = GetBrush(brush, x, y, width, height);
			if (native != null)
			{
				_graphics.DrawRectangle(native, x, y, width, height);
			}
		}

		public void DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			// A zero or negative width draws nothing; no XPen is made.
			if (pen.Width > 0)
			{
				_graphics.DrawLine(GetPen(pen), x1, y1, x2, y2);
			}
		}

		public void DrawString(string text, Graphics.Font font, Brush brush, float x, float y)
		{
			// The text's measured box is passed to the brush, so an indirect brush is fitted to
			// where the text lands.
			XBrush native = GetBrush(brush, x, y, MeasureWidth(text, font), LineHeight(font));
			if (native != null)
			{
				_graphics.DrawString(text, GetFont(font, text), native, x, y, XStringFormats.TopLeft);
			}
		}

		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			XImage native;
			// With a null dictionary nothing is shared, and the image is decoded again on each
			// call.
			if (_images == null || !_images.TryGetValue(image, out native))
			{
				// Builds a non-writable MemoryStream over the image's encoded bytes.
				native = XImage.FromStream(new MemoryStream(image.ToBytes(), false));
				if (_images != null)
				{
					_images.Add(image, native);
				}
			}

			_graphics.DrawImage(native, x, y, width, height);
		}

		private XFont GetFont(Graphics.Font font, string text)
		{
			// The chosen font depends on the text, so measuring and drawing the same string pick
			// the same XFont.
			bool ansi = IsAnsi(text);
			string key = font.Name + "|" + font.Size + "|" + (int)font.Style + "|" + ansi;
			XFont native;
			if (!_fonts.TryGetValue(key, out native))
			{
				var options = new XPdfFontOptions(ansi ? PdfFontEncoding.WinAnsi : PdfFontEncoding.Unicode);
				// The report style is cast to XFontStyleEx by its numeric value, so the two enums
				// must use the same flag values.
				native = new XFont(font.Name, font.Size, (XFontStyleEx)(int)font.Style, options);
				_fonts.Add(key, native);
			}

			return native;
		}

		private static bool IsAnsi(string text)
		{
			try
			{
				Ansi.GetBytes(text);
				return true;
			}
			catch (EncoderFallbackException)
			{
				return false;
			}
		}

		private static XColor GetColor(Color color)
		{
			return XColor.FromArgb(color.A, color.R, color.G, color.B);
		}

		private static XPen GetPen(Pen pen)
		{
			var native = new XPen(GetColor(pen.Color), pen.Width);
			switch (pen.Style)
			{
				case DashStyle.Dash:
					native.DashStyle = XDashStyle.Dash;
					break;
				case DashStyle.Dot:
					native.DashStyle = XDashStyle.Dot;
					break;
				case DashStyle.DashDot:
					native.DashStyle = XDashStyle.DashDot;
					break;
				case DashStyle.DashDotDot:
					native.DashStyle = XDashStyle.DashDotDot;
					break;
				default:
					native.DashStyle = XDashStyle.Solid;
					break;
			}

			return native;
		}

		/// <summary>
		/// A solid brush for a solid colour brush; an indirect brush is first fitted to the bounds it fills.
		/// </summary>
		private static XBrush GetBrush(Brush brush, float x, float y, float width, float height)
		{
			// SetBounds returns the brush to use for these bounds. Only a SolidColorBrush result
			// gives an XBrush; any other result gives null, and the callers skip drawing.
			var indirect = brush as IndirectBrush;
			if (indirect != null)
			{
				brush = indirect.SetBounds(x, y, width, height);
			}

			var solid = brush as SolidColorBrush;
			return solid != null ? new XSolidBrush(GetColor(solid.Color)) : null;
		}
	}
}
