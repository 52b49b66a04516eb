namespace Infragistics.Documents.Excel.Sorting
{
	/// <summary>
	/// Specifies the sort method to use to sort cell values.
	/// </summary>
	internal enum SortMethod
	{
		/// <summary>
		/// The default sort method for each language.
		/// </summary>
		Default,

		/// <summary>
		/// Sorts based on Chinese pronunciation.
		/// </summary>
		PinYin,

		/// <summary>
		/// Sorts based on the number of strokes.
		/// </summary>
		Stroke
	}
}
