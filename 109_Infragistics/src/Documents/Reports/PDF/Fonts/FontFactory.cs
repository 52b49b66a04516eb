/*
 * Declares an empty class with no members and holds no state.
 */
namespace Infragistics.Documents.Reports.PDF.Fonts
{
	internal class FontFactory
	{
	}
}
