namespace Infragistics.Documents.Reports.Graphics
{
	/// <summary>
	/// Draws lines: a colour, a width in points and a dash style.
	/// </summary>
	internal class Pen
	{
		public Pen(Color color)
			: this(color, 1f, DashStyle.Solid)
		{
		}

		public Pen(Color color, float width)
			: this(color, width, DashStyle.Solid)
		{
		}

		public Pen(Color color, float width, DashStyle style)
		{
			Color = color;
			Width = width;
			Style = style;
		}

		public Color Color { get; set; }

		public float Width { get; set; }

		public DashStyle Style { get; set; }
	}
}
