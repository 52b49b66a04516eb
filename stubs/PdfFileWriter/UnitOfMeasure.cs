// Stand-in for PdfFileWriter: the user unit that all coordinates given to the document are in.
namespace PdfFileWriter;

public enum UnitOfMeasure
{
	/// <summary>1/72 inch, the unit of PDF itself.</summary>
	Point,
}
