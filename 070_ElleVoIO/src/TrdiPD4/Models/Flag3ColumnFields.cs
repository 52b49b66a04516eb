/*
 * Names the four beam echo-intensity columns, valued 0 to 3 in order.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Flag3ColumnFields
    {
        Beam1EchoIntensity,
        Beam2EchoIntensity,
        Beam3EchoIntensity,
        Beam4EchoIntensity,
    }
}
