namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// Where lines of text sit in their box: Left, Center or Right across, Top, Middle or Bottom down.
	/// </summary>
	internal class TextAlignment : ContentAlignment
	{
		public TextAlignment()
		{
		}

		public TextAlignment(Alignment horizontal, Alignment vertical)
			: base(horizontal, vertical)
		{
		}
	}
}
