namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// A width and a height, in points.
	/// </summary>
	internal class Size
	{
		public Size(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public float Width { get; }

		public float Height { get; }
	}
}
