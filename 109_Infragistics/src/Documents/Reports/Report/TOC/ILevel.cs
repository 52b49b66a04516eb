namespace Infragistics.Documents.Reports.Report.TOC
{
    using Infragistics.Documents.Reports.Report.Text;

	/// <summary>
	/// Formatting for one heading depth of a table of contents.
	/// </summary>
	internal interface ILevel
	{
        /// <summary>
        /// Gets or sets a content style.
        /// </summary>
        Style Style { get; set; }

        /// <summary>
        /// Gets or sets indents.
        /// </summary>
        Indents Indents { get; set; }

        /// <summary>
        /// Gets or sets a leader format.
        /// </summary>
        LeaderFormat Leader { get; set; }
	}
}
