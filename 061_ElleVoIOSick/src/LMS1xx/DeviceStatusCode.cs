/*
 * Byte-backed device status codes; the pollution values are 2 and 4.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum DeviceStatusCode : byte
    {
        Ok = 0,
        Error = 1,
        PollutionWarning = 2,
        PollutionError = 4
    }
}
