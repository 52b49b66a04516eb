namespace Infragistics.Documents.Reports.Report
{
	/// <summary>
	/// An image placed in a report.
	/// </summary>
	internal interface IImage
	{
		Width Width { get; set; }

		Height Height { get; set; }

		/// <summary>
		/// Keeps the image's width to height ratio when it is scaled.
		/// </summary>
		bool KeepRatio { get; set; }
	}
}
