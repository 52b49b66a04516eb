namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Where content sits in the space it is given: Left, Center or Right across, Top, Middle or Bottom down.
	/// </summary>
	internal class ContentAlignment
	{
		public ContentAlignment()
		{
			Horizontal = Alignment.Left;
			Vertical = Alignment.Top;
		}

		public ContentAlignment(Alignment horizontal, Alignment vertical)
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}

		public Alignment Horizontal { get; set; }

		public Alignment Vertical { get; set; }
	}
}
