namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// How the name of each new logging file is told apart from the ones before it.
    /// </summary>
    public enum FileIncrementMode
    {
        /// <summary>
        /// base_001.ext, base_002.ext, ...: the first number whose file does not exist yet.
        /// </summary>
        Counter,

        /// <summary>
        /// base_yyyyMMdd_HHmmss.ext, from the file's start time (UTC).
        /// </summary>
        DateTime
    }
}
