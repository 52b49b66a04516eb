/*
 * Declares a polygon through an array of points, with a pen for the outline and a brush for the
 * fill.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IPolygon
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }
		
		Point[] Points { get; set; }
	}
}
