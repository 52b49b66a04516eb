/*
 * Two file format values, Pdf and Xps, with no behaviour attached.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum FileFormat
	{
		Pdf,
		Xps,
	}
}
