// Stand-in for PdfFileWriter: a font family and style used by a document, handed on to PDFsharp as
// an XFont of the size each text control asks for.
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfFileWriter;

public class PdfFont
{
	private readonly Dictionary<double, XFont> fontsBySize = new();

	private PdfFont(PdfDocument document, string fontFamilyName, FontStyle fontStyle, bool embeddedFont)
	{
		Document = document;
		FontFamilyName = fontFamilyName;
		FontStyle = fontStyle;
		EmbeddedFont = embeddedFont;
	}

	internal PdfDocument Document { get; }
	internal string FontFamilyName { get; }
	internal FontStyle FontStyle { get; }

	/// <summary>
	/// PDFsharp embeds a subset of every font it writes, so the font is embedded either way.
	/// </summary>
	internal bool EmbeddedFont { get; }

	public static PdfFont CreatePdfFont(PdfDocument document, string fontFamilyName, FontStyle fontStyle, bool embeddedFont)
	{
		if (document == null)
		{
			throw new ArgumentNullException(nameof(document));
		}

		if (string.IsNullOrWhiteSpace(fontFamilyName))
		{
			throw new ArgumentException("A font family name is required.", nameof(fontFamilyName));
		}

		return new PdfFont(document, fontFamilyName, fontStyle, embeddedFont);
	}

	/// <summary>The PDFsharp font of this family and style at a size in points.</summary>
	internal XFont GetXFont(double sizePoints)
	{
		if (!fontsBySize.TryGetValue(sizePoints, out XFont font))
		{
			XFontStyleEx style = XFontStyleEx.Regular;

			if ((FontStyle & FontStyle.Bold) != 0)
			{
				style |= XFontStyleEx.Bold;
			}

			if ((FontStyle & FontStyle.Italic) != 0)
			{
				style |= XFontStyleEx.Italic;
			}

			if ((FontStyle & FontStyle.Underline) != 0)
			{
				style |= XFontStyleEx.Underline;
			}

			if ((FontStyle & FontStyle.Strikeout) != 0)
			{
				style |= XFontStyleEx.Strikeout;
			}

			font = new XFont(FontFamilyName, sizePoints, style, new XPdfFontOptions(PdfFontEncoding.Unicode));
			fontsBySize.Add(sizePoints, font);
		}

		return font;
	}
}
