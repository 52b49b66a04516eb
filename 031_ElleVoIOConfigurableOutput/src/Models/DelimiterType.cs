namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// The text between the fields of an output string; Other uses the string's own Delimiter text.
    /// </summary>
    public enum DelimiterType
    {
        Comma,
        Tab,
        SemiColon,
        Colon,
        Space,
        Other
    }
}
