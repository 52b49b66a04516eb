/*
 * Declares a pie slice shape: a bounding box, start and end angles, a rotation angle, and a pen
 * and brush for outline and fill.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IPie
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }
		float Width { get; set; }
		float Height { get; set; }
		float StartAngle { get; set; }
		float EndAngle { get; set; }
		float Angle { get; set; }
	}
}
