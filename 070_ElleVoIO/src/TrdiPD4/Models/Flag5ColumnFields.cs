/*
 * Names the four beam status columns, valued 0 to 3 in order.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag5ColumnFields
    {
        Beam1Status,
        Beam2Status,
        Beam3Status,
        Beam4Status,
    }
}
