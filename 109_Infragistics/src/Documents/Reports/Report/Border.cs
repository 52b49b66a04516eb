using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// One side of a border, drawn with a pen.
	/// </summary>
	internal class Border
	{
		public Border(Pen pen)
		{
			Pen = pen;
		}

		public Pen Pen { get; set; }

		/// <summary>
		/// The room the side takes, in points.
		/// </summary>
		internal float Width
		{
			get { return Pen != null ? Pen.Width : 0f; }
		}
	}
}
