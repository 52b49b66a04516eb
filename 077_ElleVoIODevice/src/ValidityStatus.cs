namespace ElleVo.IODevice
{
    /// <summary>
    /// Decode result reported through DecodeStatusChanged.
    /// </summary>
    public enum ValidityStatus
    {
        /// <summary>
        /// Indicates that a the raw data was able to be decoded without issue.
        /// </summary>
        Ok,
        Warning,
        Error,

        /// <summary>
        /// The name the iXblue INS driver uses for Ok.
        /// </summary>
        Good = Ok
    }
}
