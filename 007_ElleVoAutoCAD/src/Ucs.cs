namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A named user coordinate system of a drawing, listed by name.
	/// </summary>
	public class Ucs
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
