// Stand-in for PdfFileWriter: the document information dictionary (title, author, subject,
// keywords) shown in a reader's document properties.
using System;

namespace PdfFileWriter;

public class PdfInfo
{
	private readonly PdfDocument document;

	private PdfInfo(PdfDocument document)
	{
		this.document = document;
	}

	public static PdfInfo CreatePdfInfo(PdfDocument document)
	{
		return new PdfInfo(document ?? throw new ArgumentNullException(nameof(document)));
	}

	public void Title(string title)
	{
		document.PdfSharpDocument.Info.Title = title;
	}

	public void Author(string author)
	{
		document.PdfSharpDocument.Info.Author = author;
	}

	public void Subject(string subject)
	{
		document.PdfSharpDocument.Info.Subject = subject;
	}

	public void Keywords(string keywords)
	{
		document.PdfSharpDocument.Info.Keywords = keywords;
	}
}
