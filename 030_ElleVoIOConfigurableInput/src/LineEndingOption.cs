namespace ElleVo.IO.ConfigurableInput
{
    /// <summary>
    /// The bytes that end one message of a configurable input (see LineEndingHelper).
    /// </summary>
    public enum LineEndingOption
    {
        LF,
        CR,
        CRLF,
        LFCR,
        ETX,
        EOT,
        Custom
    }
}
