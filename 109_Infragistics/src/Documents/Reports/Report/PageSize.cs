namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// The size of a page, in points.
	/// </summary>
	internal class PageSize
	{
		/// <summary>
		/// US Letter, 8.5 by 11 inches.
		/// </summary>
		public static readonly PageSize Letter = new PageSize(612, 792);

		public PageSize(float width, float height)
		{
			Width = width;
			Height = height;
		}

		public float Width { get; }

		public float Height { get; }
	}
}
