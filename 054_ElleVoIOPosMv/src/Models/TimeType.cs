/*
 * An int-backed time reference selector with four named values, 0 to 3.
 */
namespace ElleVo.IO.PosMv.Models;

public enum TimeType
{
    Pos = 0,
    GPS = 1,
    UTC = 2,
    User = 3,
}
