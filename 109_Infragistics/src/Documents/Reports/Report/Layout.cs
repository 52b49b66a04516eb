/*
 * Chooses how Composition aligns content: Vertical moves the stack down as one, each area across.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum Layout
	{
		Horizontal,
		Vertical,
	}
}
