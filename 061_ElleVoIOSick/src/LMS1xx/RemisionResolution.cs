/*
 * Byte-backed remission resolution: 0 for 8 bit, 1 for 16 bit.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum RemisionResolution : byte
    {
        Res8Bit = 0,
        Res16Bit = 1
    }
}
