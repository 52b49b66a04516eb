namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	/// <summary>
	/// Kinds of separator between words: space, tab, or end of line.
	/// </summary>
	internal enum SeparatorType
	{
		Space,
		Tab,
		EOL,
	}
}
