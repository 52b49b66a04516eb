/*
 * Holds the row index and row span that LayoutManager computes for an item.
 */
namespace Infragistics.Reports.Excel
{
    internal class RowData
    {
        internal RowData(int row, int rowspan)
        {
            this.Row = row;
            this.RowSpan = rowspan;
        }

        internal int Row { get; set;}

        internal int RowSpan { get; set;}
    }
}
