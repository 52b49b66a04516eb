/*
 * Names five header fields, Flag through the last bin, valued 0 to 4.
 */
namespace ElleVo.IO.TrdiPD4.Models
{
    internal enum FlagHeaderFields
    {
        Flag,
        NumberOfBins,
        NumberOfBeams,
        FirstBinForTransmission,
        LastBinForTransmission,
    }
}
