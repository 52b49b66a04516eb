namespace ElleVo.Framework.Framework
{
    /// <summary>
    /// What makes a logging file roll over to a new one.
    /// </summary>
    public enum FileControlMode
    {
        /// <summary>
        /// One file, never rolled over.
        /// </summary>
        None,

        /// <summary>
        /// A new file once the current one is MaxFileTime old.
        /// </summary>
        TimeControl,

        /// <summary>
        /// A new file once the current one holds MaxFileSize bytes.
        /// </summary>
        SizeControl
    }
}
