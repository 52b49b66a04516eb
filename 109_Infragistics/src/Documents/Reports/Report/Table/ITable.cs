/*
 * Declares a table built row by row through AddRow. Its header, footer and divider are read-only
 * properties whose cells are added directly. It also has sizing, box styling, KeepSolid and
 * Stretch flags, pattern application, and Measure, which returns the table's size.
 */
namespace Infragistics.Documents.Reports.Report.Table
{
	using Infragistics.Documents;
	using Infragistics.Documents.Reports;
	using Infragistics.Documents.Reports.Graphics;

	internal interface ITable
	{
		ITableHeader Header { get; }
		ITableFooter Footer { get; }
		ITableDivider Divider { get; }

		Width Width { get; set; }
		Height Height { get; set; }

		Borders Borders { get; set; }
		Margins Margins { get; set;	}
		Paddings Paddings { get; set; }

		Background Background { get; set; }
		
		bool KeepSolid { get; set; }

		bool Stretch { get; set; }


		ITableRow AddRow();
		void ApplyPattern(TablePattern pattern);
        Size Measure();

		object Parent { get; }
	}
}
