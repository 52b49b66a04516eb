namespace ElleVo.Surface.SqlSurface.Models
{
	using System.Linq;
	using System.Windows.Media;
	using System.Xml.Linq;

	using ElleVo.Maps;

	/// <summary>
	/// The Graphics class.
	/// </summary>
	public class Graphics
	{
		private static Color DefaultOddContourColor = Colors.DarkBlue;

		private static Color DefaultEvenContourColor = Colors.Aqua;

		private static Color DefaultTextColor = Colors.Aqua;

		/// <summary>
		/// Initializes a new instance of the <see cref="Graphics"/> class.
		/// </summary>
		public Graphics()
		{
			// Odd and even contours differ only in colour and opacity (1 against 0.75), so
			// alternate lines can be told apart.
			this.OddContourConfig = new PolylineEntityConfig();
			this.OddContourConfig.Line.Color = DefaultOddContourColor;
			this.OddContourConfig.Line.Thickness = 2;
			// ToArray copies the dash pattern so editing this config cannot alter the shared
			// DashStyles.Solid.
			this.OddContourConfig.Line.DashArray = DashStyles.Solid.Dashes.ToArray();
			this.OddContourConfig.Text.Color = DefaultTextColor;
			this.OddContourConfig.Text.Size = 20;
			this.OddContourConfig.Opacity = 1;

			this.EvenContourConfig = new PolylineEntityConfig();
			this.EvenContourConfig.Line.Color = DefaultEvenContourColor;
			this.EvenContourConfig.Line.Thickness = 2;
			this.EvenContourConfig.Line.DashArray = DashStyles.Solid.Dashes.ToArray();
			this.EvenContourConfig.Text.Color = DefaultTextColor;
			this.EvenContourConfig.Text.Size = 20;
			this.EvenContourConfig.Opacity = 0.75;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Graphics"/> class.
		/// </summary>
		/// <param name="element">The element.</param>
		public Graphics(XElement element)
			: this()
		{
			// The defaults are set first by this(), so any setting absent from the element keeps
			// its default.
			this.FromElement(element);
		}

		/// <summary>
		/// Gets the odd contour configuration.
		/// </summary>
		public PolylineEntityConfig OddContourConfig { get; private set; }

		/// <summary>
		/// Gets the even contour configuration.
		/// </summary>
		public PolylineEntityConfig EvenContourConfig { get; private set; }

		/// <summary>
		/// Initializes from an element.
		/// </summary>
		public void FromElement(XElement element)
		{
			// A null element leaves every default in place.
			if (element == null) return;

			this.OddContourConfig.FromXElement(element.Element("OddContourConfig"));
			this.EvenContourConfig.FromXElement(element.Element("EvenContourConfig"));
		}

		/// <summary>
		/// Saves to an element.
		/// </summary>
		public XElement ToXElement(XName name)
		{
			return new XElement(
				name,
				this.OddContourConfig.ToXElement("OddContourConfig"),
				this.EvenContourConfig.ToXElement("EvenContourConfig"));
		}
	}
}
