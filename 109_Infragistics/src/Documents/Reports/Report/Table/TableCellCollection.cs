/*
 * A plain list of table cells, adding nothing to List.
 */
using System.Collections.Generic;

namespace Infragistics.Documents.Reports.Report.Table
{
	internal class TableCellCollection : List<TableCell>
	{
	}
}
