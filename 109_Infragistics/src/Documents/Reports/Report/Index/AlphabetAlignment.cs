/*
 * Three values, Left, Center and Right, in the index namespace.
 */
namespace Infragistics.Documents.Reports.Report.Index
{
	internal enum AlphabetAlignment
	{
		Left,
		Center,
		Right,
	}
}
