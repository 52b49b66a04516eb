/*
 * Byte-backed scan state status codes numbered 0 to 3.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum ScanStateStatusCode : byte
    {
        NoError = 0,
        PollutionWarning = 1,
        PollutionError = 2,
        FatalError = 3
    }
}
