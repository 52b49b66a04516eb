using Infragistics.Documents.Reports.Graphics;

namespace Infragistics.Documents.Reports.Report.Text
{
	/// <summary>
	/// The font and the brush text is drawn with.
	/// </summary>
	internal class Style
	{
		public Style()
		{
		}

		public Style(Font font, Brush brush)
		{
			Font = font;
			Brush = brush;
		}

		public Font Font { get; set; }

		public Brush Brush { get; set; }

		/// <summary>
		/// The report's default text style: 10 point Arial, black.
		/// </summary>
		internal static Style CreateDefault()
		{
			return new Style(new Font("Arial", 10f), new SolidColorBrush(new Color(0, 0, 0)));
		}
	}
}
