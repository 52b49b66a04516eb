/*
 * Names eight columns, four velocity components then four beam ranges, valued 0 to 7.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag7ColumnFields
    {
        EastWestVelocity,
        NorthSouthVelocity,
        UpDownVelocity,
        VelocityError,
        Beam1Range,
        Beam2Range,
        Beam3Range,
        Beam4Range,
    }
}
