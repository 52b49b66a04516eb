/*
 * Declares an open line through an array of points, drawn with a pen and no brush.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IPolyline
	{
		Pen Pen { get; set; }

		Point[] Points { get; set; }
	}
}
