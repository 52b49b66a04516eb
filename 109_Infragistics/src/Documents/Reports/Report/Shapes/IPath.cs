/*
 * Declares a free-form path built by successive calls: MoveTo starts a figure, LineTo and CurveTo
 * extend it, and ClosePath ends it.
 */
namespace Infragistics.Documents.Reports.Report.Shapes
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface IPath
	{
		Pen Pen { get; set; }
		Brush Brush { get; set ; }

		void MoveTo(float x,float y);
		void LineTo(float x,float y);
		void CurveTo(float x1,float y1,float x2,float y2,float x3,float y3);
		void ClosePath();
	}
}
