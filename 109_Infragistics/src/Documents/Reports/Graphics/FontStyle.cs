/*
 * Font style bits; Font tests and sets them with bitwise masks.
 */
namespace Infragistics.Documents.Reports.Graphics
{
	internal enum FontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8,
	}
}
