namespace ElleVo.AutoCAD
{
	/// <summary>
	/// A block definition of a drawing (model and paper spaces included), listed by name.
	/// </summary>
	public class Block
	{
		public string Name { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
