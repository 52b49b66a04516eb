/*
 * What Element.Measure returns: Ok, BreakBefore or ContentBreak.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum MeasureResult
	{
		Ok,
		BreakBefore,
		ContentBreak,
	}
}
