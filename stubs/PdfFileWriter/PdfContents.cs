// Stand-in for PdfFileWriter: the drawing surface of a page. Callers give user units with the
// origin at the bottom left of the page and y growing upward; PDFsharp's XGraphics works in points
// from the top left, so every coordinate is scaled and its y flipped here.
using System;
using System.Drawing;
using PdfSharp.Drawing;

namespace PdfFileWriter;

public class PdfContents
{
	/// <summary>
	/// Creates the contents of a page and makes it the page's current contents.
	/// </summary>
	public PdfContents(PdfPage page)
	{
		Page = page ?? throw new ArgumentNullException(nameof(page));
		page.CurrentContents = this;
	}

	internal PdfPage Page { get; }

	private XGraphics Graphics => Page.Graphics;

	private double Scale => Page.Document.ScaleFactor;

	/// <summary>
	/// Draws a single line of text with its baseline at y. The control's justification decides
	/// whether x is the text's left end, centre or right end. The text is black.
	/// </summary>
	public void DrawText(PdfDrawTextCtrl textCtrl, double x, double y, string text)
	{
		DrawText(textCtrl, textCtrl.Justify, x, y, text, Color.Black);
	}

	/// <summary>A line in black.</summary>
	public void DrawLine(LineD line, double lineWidth)
	{
		DrawLine(line, lineWidth, Color.Black);
	}

	public void DrawLine(LineD line, double lineWidth, Color color)
	{
		if (line == null)
		{
			throw new ArgumentNullException(nameof(line));
		}

		Graphics.DrawLine(new XPen(ToXColor(color), lineWidth * Scale), ToX(line.X1), ToY(line.Y1), ToX(line.X2), ToY(line.Y2));
	}

	/// <summary>
	/// Draws the image stretched into the area; PdfImageSizePos.ImageArea gives an area that keeps
	/// the image's aspect ratio.
	/// </summary>
	public void DrawImage(PdfImage image, PdfRectangle area)
	{
		if (image == null)
		{
			throw new ArgumentNullException(nameof(image));
		}

		if (area.Width <= 0 || area.Height <= 0)
		{
			return;
		}

		XImage xImage = image.ToXImage(area.Width * Scale, area.Height * Scale);

		Graphics.DrawImage(xImage, ToXRect(area.Left, area.Bottom, area.Right, area.Top));
	}

	/// <summary>
	/// Outlines the rectangle between the given edges with a thin black line.
	/// </summary>
	public void DrawRectangle(double left, double bottom, double right, double top)
	{
		Graphics.DrawRectangle(new XPen(XColors.Black, 1.0), ToXRect(left, bottom, right, top));
	}

	internal void DrawText(PdfDrawTextCtrl textCtrl, TextJustify justify, double x, double y, string text, Color color)
	{
		if (textCtrl == null)
		{
			throw new ArgumentNullException(nameof(textCtrl));
		}

		if (string.IsNullOrEmpty(text))
		{
			return;
		}

		double width = textCtrl.TextWidth(Graphics, text);

		double left = justify switch
		{
			TextJustify.Center => x - width / 2,
			TextJustify.Right => x - width,
			_ => x,
		};

		Graphics.DrawString(text, textCtrl.XFont, new XSolidBrush(ToXColor(color)), ToX(left), ToY(y), XStringFormats.BaseLineLeft);
	}

	internal void FillRectangle(double left, double bottom, double right, double top, Color color)
	{
		Graphics.DrawRectangle(new XSolidBrush(ToXColor(color)), ToXRect(left, bottom, right, top));
	}

	/// <summary>Limits drawing to the rectangle until <see cref="RestoreClip"/>.</summary>
	internal void ClipRectangle(double left, double bottom, double right, double top)
	{
		Graphics.Save();
		Graphics.IntersectClip(ToXRect(left, bottom, right, top));
	}

	internal void RestoreClip()
	{
		Graphics.Restore();
	}

	internal double TextWidth(PdfDrawTextCtrl textCtrl, string text)
	{
		return textCtrl.TextWidth(Graphics, text);
	}

	private double ToX(double x) => x * Scale;

	private double ToY(double y) => Page.HeightPoints - y * Scale;

	private XRect ToXRect(double left, double bottom, double right, double top)
	{
		return new XRect(ToX(Math.Min(left, right)), ToY(Math.Max(bottom, top)), Math.Abs(right - left) * Scale, Math.Abs(top - bottom) * Scale);
	}

	private static XColor ToXColor(Color color) => XColor.FromArgb(color.A, color.R, color.G, color.B);
}
