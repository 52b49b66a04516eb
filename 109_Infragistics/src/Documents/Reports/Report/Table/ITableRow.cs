/*
 * Declares one table row. Cells are appended with AddCell, KeepSolid and KeepWithNext are
 * page-break flags, and Parent returns the owning table.
 */
namespace Infragistics.Documents.Reports.Report.Table
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ITableRow
	{
		Height Height { get; set; }

		VerticalMargins Margins { get; set; }

		bool KeepSolid { get; set; }

		bool KeepWithNext { get; set; }


		ITableCell AddCell();

		ITable Parent { get; }
	}
}
