namespace ElleVo.IODevice.IO.ViewModels
{
    /// <summary>
    /// How data is shown or entered: as text or as hex.
    /// </summary>
    public enum DataEncoding
    {
        Ascii,
        Hex
    }
}
