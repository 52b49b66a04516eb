// Stand-in for PdfFileWriter: how a text is drawn (font, size in points, justification), and the
// line metrics of that font and size in user units.
using System;
using PdfSharp.Drawing;

namespace PdfFileWriter;

public class PdfDrawTextCtrl
{
	public PdfDrawTextCtrl(PdfFont font, double fontSize)
	{
		Font = font ?? throw new ArgumentNullException(nameof(font));
		FontSize = fontSize;
	}

	public PdfFont Font { get; }

	/// <summary>Font size in points.</summary>
	public double FontSize { get; set; }

	public TextJustify Justify { get; set; } = TextJustify.Left;

	/// <summary>Distance from one baseline to the next, in user units.</summary>
	public double LineSpacing
	{
		get
		{
			return XFont.GetHeight() / Font.Document.ScaleFactor;
		}
	}

	/// <summary>Distance from the baseline down to the lowest descender, in user units (positive).</summary>
	public double TextDescent
	{
		get
		{
			XFontMetrics metrics = XFont.Metrics;
			return Math.Abs(metrics.Descent) * FontSize / metrics.UnitsPerEm / Font.Document.ScaleFactor;
		}
	}

	internal XFont XFont => Font.GetXFont(FontSize);

	/// <summary>Width of a text in user units, measured with the graphics it is drawn on.</summary>
	internal double TextWidth(XGraphics graphics, string text)
	{
		return string.IsNullOrEmpty(text) ? 0 : graphics.MeasureString(text, XFont).Width / Font.Document.ScaleFactor;
	}
}
