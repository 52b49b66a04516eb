/*
 * Declares a text label drawn at a point with a font, a fill brush, its text and a rotation angle.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ILabel
	{
		Font Font { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }
		string Text { get; set; }
		float Angle { get; set; }
	}
}
