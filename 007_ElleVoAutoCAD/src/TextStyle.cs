using System.Windows.Media;

using Autodesk.AutoCAD.DatabaseServices;

namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A text style of a drawing, with the WPF typeface that texts of that style are drawn in.
	/// </summary>
	public class TextStyle
	{
		public TextStyle(ObjectId textStyleId, string name)
		{
			this.TextStyleId = textStyleId;
			this.Name = name;
			// The style name stands for the font family; a name that is no installed family falls
			// back to WPF's default font.
			this.Typeface = new Typeface(name);
		}

		public ObjectId TextStyleId { get; }

		public string Name { get; }

		public Typeface Typeface { get; }

		public override string ToString()
		{
			return Name;
		}
	}
}
