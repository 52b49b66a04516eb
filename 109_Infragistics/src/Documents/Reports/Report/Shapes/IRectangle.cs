/*
 * Declares a rectangle with a pen, a brush, a position, a size and a rotation angle, plus a Radius
 * value that no other shape here has.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IRectangle
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }
		float Width { get; set; }
		float Height { get; set; }
		float Radius { get; set; }
		float Angle { get; set; }
	}
}
