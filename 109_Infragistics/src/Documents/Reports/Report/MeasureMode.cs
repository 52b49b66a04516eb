/*
 * The mode passed to Element.Measure: Normal, Flush or MasterFlush.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum MeasureMode
	{
		Normal,
		Flush,
		MasterFlush,
	}
}
