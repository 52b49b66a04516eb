/*
 * Three values, Left, Center and Right, with no behaviour attached.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum ImageAlignment
	{
		Left,
		Center,
		Right,
	}
}
