namespace ElleVo.IO.ConfigurableOutput
{
    /// <summary>
    /// The text encoding used to turn output strings into bytes.
    /// </summary>
    public enum EncodingOption
    {
        Default,
        ASCII,
        UTF7,
        UTF8,
        UTF32,
        Unicode
    }
}
