// Stand-in for PdfFileWriter: the standard paper sizes that a document or page is created with.
namespace PdfFileWriter;

public enum PaperType
{
	Letter,
	Legal,
	A3,
	A4,
	A5,
}
