/*
 * Names the four beam percent-good columns, valued 0 to 3 in order.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag4ColumnFields
    {
        Beam1PercentGood,
        Beam2PercentGood,
        Beam3PercentGood,
        Beam4PercentGood,
    }
}
