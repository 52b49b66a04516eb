// Stand-in for PdfFileWriter: the document being built. It collects the pages and writes the
// finished PDF to the stream given at creation when CreateFile is called. The drawing is handed
// on to PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;

namespace PdfFileWriter;

public class PdfDocument : IDisposable
{
	private readonly List<PdfPage> pages = new();
	private readonly Stream stream;
	private bool fileCreated;

	public PdfDocument(PaperType paperType, bool landscape, UnitOfMeasure unitOfMeasure, Stream stream)
	{
		this.stream = stream ?? throw new ArgumentNullException(nameof(stream));

		// The paper and orientation are chosen again for each page, which is where they take effect.
		ScaleFactor = unitOfMeasure switch
		{
			UnitOfMeasure.Point => 1.0,
			_ => throw new ArgumentOutOfRangeException(nameof(unitOfMeasure)),
		};

		FontResolver.Register();

		PdfSharpDocument = new PdfSharp.Pdf.PdfDocument();
	}

	/// <summary>Points per user unit.</summary>
	internal double ScaleFactor { get; }

	internal PdfSharp.Pdf.PdfDocument PdfSharpDocument { get; private set; }

	public int PageCount => pages.Count;

	/// <summary>
	/// The page at a zero-based index, in the order the pages were added.
	/// </summary>
	public PdfPage GetPage(int index)
	{
		return pages[index];
	}

	internal void AddPage(PdfPage page)
	{
		pages.Add(page);
	}

	/// <summary>
	/// Finishes the drawing on every page and writes the PDF to the stream. The stream is left open
	/// for its owner to close.
	/// </summary>
	public void CreateFile()
	{
		if (fileCreated)
		{
			throw new InvalidOperationException("The PDF file was already created.");
		}

		foreach (PdfPage page in pages)
		{
			page.CloseGraphics();
		}

		PdfSharpDocument.Save(stream, false);
		stream.Flush();
		fileCreated = true;
	}

	public void Dispose()
	{
		foreach (PdfPage page in pages)
		{
			page.CloseGraphics();
		}

		PdfSharpDocument?.Dispose();
		PdfSharpDocument = null;
	}
}
