/*
 * Byte-backed device states: Busy 0, Ready 1, Error 2.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum DeviceState : byte
    {
        Busy = 0,
        Ready = 1,
        Error = 2
    }
}
