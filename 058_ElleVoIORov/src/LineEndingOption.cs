namespace ElleVo.IO.Rov
{
    /// <summary>
    /// The line ending written after each output sentence (see ToLineEndingString).
    /// </summary>
    public enum LineEndingOption
    {
        None,
        CRLF,
        LF,
        CR
    }
}
