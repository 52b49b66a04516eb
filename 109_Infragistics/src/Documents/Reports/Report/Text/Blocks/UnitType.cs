namespace Infragistics.Documents.Reports.Report.Text.Blocks
{
	/// <summary>
	/// Kinds of unit that make up a text block, from words and separators to frames.
	/// </summary>
	enum UnitType
	{
		Word,
		MixedWord,
		Separator,
		Image,
		Leader,
		Target,
		Frame
	}
}
