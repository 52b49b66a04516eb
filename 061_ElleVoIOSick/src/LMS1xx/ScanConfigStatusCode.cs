namespace ElleVo.IO.Sick.LMS1xx
{
    /// <summary>
    /// Result byte of a scan configuration request.
    /// </summary>
    enum ScanConfigStatusCode : byte
    {
        NoError = 0,
        FreqError = 1,
        ResError = 2,
        ResAndScanError = 3,
        ScanAreaError = 4,
        OtherErrors = 5,

        /// <summary>
        /// The name SickLMS1xx uses for NoError.
        /// </summary>
        OK = NoError
    }
}
