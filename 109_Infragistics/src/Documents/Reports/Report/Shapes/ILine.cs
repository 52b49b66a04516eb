/*
 * Declares a straight line from (X1, Y1) to (X2, Y2), drawn with a pen and no brush.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ILine
	{
		Pen Pen { get; set; }

		float X1 { get; set; }
		float Y1 { get; set; }
		float X2 { get; set; }
		float Y2 { get; set; }
	}
}
