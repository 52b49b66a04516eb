// Stand-in for Infragistics: a column of a report table.
namespace Infragistics.Reports.Instance;

public class TableColumn
{
    /// <summary>The column's number, from 0.</summary>
    public int ColumnNumber { get; set; }

    public Measure Width { get; set; }
}
