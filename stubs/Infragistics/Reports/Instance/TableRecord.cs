// Stand-in for Infragistics: a row of a report instance table.
using System.Collections.Generic;

namespace Infragistics.Reports.Instance;

public class TableRecord : ReportItem
{
    public List<TableRecordField> Fields { get; } = new List<TableRecordField>();
}
