/*
 * Declares a layout helper for placing report items on a worksheet. It tracks a current cell
 * position with its spans and offsets, exposes column widths and row heights, and maps report
 * items or their keys to column and row data.
 */
using System.Collections.Generic;
using Infragistics.Documents.Excel;
using Infragistics.Reports.Instance;
using System.Diagnostics.CodeAnalysis;

namespace Infragistics.Reports.Excel
{
	internal interface ILayoutManager
	{
		int Row { get; set; }

		int Column { get; set; }

		int RowSpan { get; set; }

		short ColumnSpan { get; set; }

		int RowOffset { get; set; }

		double ExtraOffset { get; set; }

		IList<long> WorksheetColumnWidths { get; }

		IList<long> RowHeights { get; }

		Infragistics.Reports.Instance.Section Section { get; set; }

		WorksheetCell CurrentCell { get; }

		ColumnData GetColumnDataForItem(Infragistics.Reports.Instance.ReportItem item);

		ColumnData GetColumnDataForItem(ItemColumnKey itemColumnKey);

		/// <summary>
		/// Row lookups, unlike column lookups, also take an alignment tolerance as a long.
		/// </summary>
		RowData GetRowDataForItem(Infragistics.Reports.Instance.ReportItem item, long alignmentTolerance);

		RowData GetRowDataForItem(ItemRowKey itemRowKey, long alignmentTolerance);

		void AdjustCellPosition(Infragistics.Reports.Instance.ReportItem item);

		/// <summary>
		/// Table span calculations start from a given first worksheet column or row and return the
		/// spans as a list of integers.
		/// </summary>
		IList<int> CalculateColspansForTable(int firstTableColumn, Infragistics.Reports.Instance.Table table);

		IList<int> CalculateRowspansForTable(int firstTableRow, Infragistics.Reports.Instance.Table table);

		void UnmergeRegion();
	}
}
