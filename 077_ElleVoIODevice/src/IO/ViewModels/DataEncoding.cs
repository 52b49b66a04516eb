namespace ElleVo.IODevice.IO.ViewModels
{
    /// <summary>
    /// How data is shown or entered: as text or as hex.
    /// </summary>
    public enum DataEncoding
    {
        Ascii,
        Hex,

        /// <summary>
        /// Other names that some devices use: ASCII and Text for Ascii, Binary for Hex (binary
        /// data is shown as hex).
        /// </summary>
        ASCII = Ascii,
        Text = Ascii,
        Binary = Hex
    }
}
