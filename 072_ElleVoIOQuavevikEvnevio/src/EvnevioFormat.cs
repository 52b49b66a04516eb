/*
 * Sample encoding: Processed values are scaled, Raw times become ranges, Hex ranges stay NaN.
 */
namespace ElleVo.IO.QuavevikEvnevio
{
    internal enum EvnevioFormat
    {
        Processed,
        Raw,
        Hex
    }
}
