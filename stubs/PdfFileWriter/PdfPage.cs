// Stand-in for PdfFileWriter: one page of the document. Creating it appends it to the document.
// Its size is in user units, with the origin at the bottom left.
using System;
using PdfSharp.Drawing;

namespace PdfFileWriter;

public class PdfPage
{
	private XGraphics graphics;

	public PdfPage(PdfDocument document, PaperType paperType, bool landscape)
	{
		Document = document ?? throw new ArgumentNullException(nameof(document));
		PaperType = paperType;
		Landscape = landscape;

		(double widthPoints, double heightPoints) = PaperSizePoints(paperType);

		if (landscape)
		{
			(widthPoints, heightPoints) = (heightPoints, widthPoints);
		}

		WidthPoints = widthPoints;
		HeightPoints = heightPoints;

		PdfSharpPage = document.PdfSharpDocument.AddPage();
		PdfSharpPage.Width = XUnit.FromPoint(widthPoints);
		PdfSharpPage.Height = XUnit.FromPoint(heightPoints);

		document.AddPage(this);
	}

	internal PdfDocument Document { get; }
	internal PaperType PaperType { get; }
	internal bool Landscape { get; }
	internal double WidthPoints { get; }
	internal double HeightPoints { get; }
	internal PdfSharp.Pdf.PdfPage PdfSharpPage { get; }

	/// <summary>The contents most recently created for this page.</summary>
	internal PdfContents CurrentContents { get; set; }

	/// <summary>Page width in user units.</summary>
	public double Width()
	{
		return WidthPoints / Document.ScaleFactor;
	}

	/// <summary>Page height in user units.</summary>
	public double Height()
	{
		return HeightPoints / Document.ScaleFactor;
	}

	/// <summary>
	/// The contents that drawing on this page goes to: the last one created for it, or a new one
	/// when none exists yet.
	/// </summary>
	public PdfContents GetCurrentContents()
	{
		return CurrentContents ?? new PdfContents(this);
	}

	/// <summary>
	/// All contents of a page draw through one PDFsharp graphics object, opened on first use and
	/// closed when the file is created.
	/// </summary>
	internal XGraphics Graphics => graphics ??= XGraphics.FromPdfPage(PdfSharpPage, XGraphicsPdfPageOptions.Append);

	internal void CloseGraphics()
	{
		graphics?.Dispose();
		graphics = null;
	}

	/// <summary>Portrait width and height in points.</summary>
	private static (double Width, double Height) PaperSizePoints(PaperType paperType)
	{
		const double pointsPerMillimeter = 72.0 / 25.4;

		return paperType switch
		{
			PaperType.Letter => (8.5 * 72, 11 * 72),
			PaperType.Legal => (8.5 * 72, 14 * 72),
			PaperType.A3 => (297 * pointsPerMillimeter, 420 * pointsPerMillimeter),
			PaperType.A4 => (210 * pointsPerMillimeter, 297 * pointsPerMillimeter),
			PaperType.A5 => (148 * pointsPerMillimeter, 210 * pointsPerMillimeter),
			_ => throw new ArgumentOutOfRangeException(nameof(paperType)),
		};
	}
}
