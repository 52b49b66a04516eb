/*
 * Byte identifiers whose values are the ASCII codes of the characters 'R' and 'd'.
 */
namespace ElleVo.IO.InertialLabs
{
    public enum MruMessageDataId : byte
    {
        MRU_OPVT = (byte)'R',
        MRU_OPVTHSSHR = (byte)'d'
    }
}
