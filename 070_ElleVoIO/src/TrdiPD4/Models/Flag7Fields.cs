/*
 * Names the Flag, line-count and column-count fields, valued 0 to 2.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag7Fields
    {
        Flag,
        NumberOfLines,
        NumberOfColumns,
    }
}
