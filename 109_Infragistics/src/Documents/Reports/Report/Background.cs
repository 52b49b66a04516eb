using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// The fill behind an element; with no brush nothing is filled.
	/// </summary>
	internal class Background
	{
		public Background()
		{
		}

		public Background(Color color)
			: this(new SolidColorBrush(color))
		{
		}

		public Background(Brush brush)
		{
			Brush = brush;
		}

		public Brush Brush { get; set; }
	}
}
