namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// The line ending written after an output string.
    /// </summary>
    public enum NewLineType
    {
        CR,
        LF,
        CRLF,
        LFCR
    }
}
