/*
 * A plain pair of row and column counts with no change notification.
 */
namespace ElleVo.Modules.Ribbon.Models
{
    public class RowColumnCount
    {
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
    }
}
