/*
 * Declares an ellipse shape with an outline pen, a fill brush, a bounding position and size, and a
 * rotation angle.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IEllipse
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }
		float Width { get; set; }
		float Height { get; set; }
		float Angle { get; set; }
	}
}
