// Stand-in for PdfFileWriter: one cell of the table's header or of the row being filled.
namespace PdfFileWriter;

public class PdfTableCell
{
	/// <summary>The cell's style; null uses the table's default header or cell style.</summary>
	public PdfTableStyle Style { get; set; }

	public string Value { get; set; }
}
