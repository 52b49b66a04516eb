// Stand-in for PdfFileWriter: how the text of a table cell is drawn: font, alignment in the cell,
// colours, margins and whether long text wraps onto more lines.
using System;
using System.Drawing;

namespace PdfFileWriter;

public class PdfTableStyle
{
	public PdfTableStyle(PdfDrawTextCtrl textCtrl)
	{
		TextCtrl = textCtrl ?? throw new ArgumentNullException(nameof(textCtrl));
	}

	internal PdfDrawTextCtrl TextCtrl { get; }

	/// <summary>Where the text sits inside the cell, within its margins.</summary>
	public ContentAlignment Alignment { get; set; } = ContentAlignment.TopLeft;

	/// <summary>Fill of the cell; a fully transparent colour (the default) leaves it unfilled.</summary>
	public Color BackgroundColor { get; set; } = Color.Empty;

	public Color TextColor { get; set; } = Color.Black;

	/// <summary>When set, text wider than the cell wraps at spaces; otherwise it is one clipped line.</summary>
	public bool MultiLineText { get; set; }

	/// <summary>Space between the cell's edges and its text, in user units.</summary>
	public PdfRectangle Margin { get; set; } = new(2, 1, 2, 1);
}
