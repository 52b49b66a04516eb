/*
 * Names the two band modes, WideBand as 0 and NarrowBand as 1.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum Mode
    {
        WideBand,
        NarrowBand,
    }
}
