/*
 * Scan resolutions that ScanConfigViewModel offers as 0.25° and 0.50°.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum ScanRes : int
    {
        Res25 = 2500,
        Res50 = 5000
    }
}
