/*
 * Two page orientation values, Portrait and Landscape, with no behaviour attached.
 */
namespace Infragistics.Documents.Reports.Report
{
	internal enum PageOrientation
	{
		Portrait,
		Landscape,
	}
}
