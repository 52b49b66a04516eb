/*
 * Byte-backed encoder setting; only 0 and 1 are not reserved.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum Encoder : byte
    {
        NoEncoder = 0,
        Channel1 = 1,
        Reserved = 2,
        Reserved1 = 255
    }
}
