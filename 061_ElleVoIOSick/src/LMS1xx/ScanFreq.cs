/*
 * Scan frequencies that ScanConfigViewModel offers as 25 Hz and 50 Hz.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum ScanFreq
    {
        Freq25 = 2500,
        Freq50 = 5000
    }
}
