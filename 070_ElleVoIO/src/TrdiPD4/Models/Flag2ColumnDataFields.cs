/*
 * Names the four beam correlation columns, valued 0 to 3 in order.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag2ColumnDataFields
    {
        Beam1Correlation,
        Beam2Correlation,
        Beam3Correlation,
        Beam4Correlation,
    }
}
