namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A line type of a drawing, listed by name.
	/// </summary>
	public class LineType
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
