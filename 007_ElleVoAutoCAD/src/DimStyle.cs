namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A dimension style of a drawing, listed by name.
	/// </summary>
	public class DimStyle
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
