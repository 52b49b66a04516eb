using SDrawing = System.Drawing;

namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// Gives code written against GDI+ a graphics to measure with beside a report graphics: one point a unit, at
	/// 72 dots an inch, like the report's own coordinates. What is drawn on it does not reach the report.
	/// </summary>
	internal static class GraphicsProxy
	{
		public static SDrawing.Graphics CreateGraphics(IGraphics graphics)
		{
			var bitmap = new SDrawing.Bitmap(1, 1);
			bitmap.SetResolution(72f, 72f);
			SDrawing.Graphics result = SDrawing.Graphics.FromImage(bitmap);
			result.PageUnit = SDrawing.GraphicsUnit.Point;
			return result;
		}
	}
}
