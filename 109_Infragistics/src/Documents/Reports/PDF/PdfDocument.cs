/*
 * Declares an empty class in this namespace; it defines no members.
 */
namespace Infragistics.Documents.Reports.PDF
{
	internal class PdfDocument
	{
	}
}
