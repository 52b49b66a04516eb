/*
 * Declares a table footer with a Repeat flag, a height, vertical margins and cells of its own.
 */
namespace Infragistics.Documents.Reports.Report.Table
{
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ITableFooter
	{
		bool Repeat { get; set; }

		Height Height { get; set; }

		VerticalMargins Margins { get; set; }


		ITableCell AddCell();
	}
}
