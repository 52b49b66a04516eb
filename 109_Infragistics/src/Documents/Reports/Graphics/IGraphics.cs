namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// The surface a laid-out report is measured and drawn on. Coordinates are points from the page's top left corner.
	/// </summary>
	internal interface IGraphics
	{
		/// <summary>
		/// The width of the text in the font.
		/// </summary>
		float MeasureWidth(string text, Font font);

		/// <summary>
		/// The distance from one line of the font to the next.
		/// </summary>
		float LineHeight(Font font);

		void FillRectangle(Brush brush, float x, float y, float width, float height);

		void DrawLine(Pen pen, float x1, float y1, float x2, float y2);

		/// <summary>
		/// Draws one line of text whose top is at <paramref name="y"/>.
		/// </summary>
		void DrawString(string text, Font font, Brush brush, float x, float y);

		void DrawImage(Image image, float x, float y, float width, float height);
	}
}
