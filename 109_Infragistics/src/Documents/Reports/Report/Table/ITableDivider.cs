/*
 * Declares a table divider with an Inner flag, a height, vertical margins and cells of its own.
 */
namespace Infragistics.Documents.Reports.Report.Table
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ITableDivider
	{
		bool Inner { get; set; }

		Height Height { get; set; }

		VerticalMargins Margins { get; set; }


		ITableCell AddCell();
	}
}
