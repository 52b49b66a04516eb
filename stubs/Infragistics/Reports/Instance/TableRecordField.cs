// Stand-in for Infragistics: a cell of a report instance table, holding one item.
namespace Infragistics.Reports.Instance;

public class TableRecordField : ReportItem
{
    public ReportItem Item { get; set; }

    public int Row { get; set; }

    public int Column { get; set; }

    public int RowSpan { get; set; } = 1;

    public int ColumnSpan { get; set; } = 1;
}
