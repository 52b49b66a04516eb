/*
 * Names four velocity columns, EastWest through Error, valued 0 to 3.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag1ColumnDataFields
    {
        EastWest,
        NorthSouth,
        UpDown,
        Error,
    }
}
