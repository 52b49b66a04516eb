namespace ElleVo.IO.QuavevikEvnevio.Profiler
{
    /// <summary>
    /// Reply mode
    /// Valid values: CSV, Ascii, Hex
    /// <see cref="DataReplyMode.AsciiText"/>
    /// <see cref="DataReplyMode.Csv"/>
    /// <see cref="DataReplyMode.Hex"/>
    /// </summary>
    internal enum DataReplyMode
    {
        /// <summary>
        /// Only AsciiText is decoded; Hex is accepted without decoding and Csv makes the sentence
        /// constructor throw.
        /// </summary>
        AsciiText,
        Csv,
        Hex
    }
}
