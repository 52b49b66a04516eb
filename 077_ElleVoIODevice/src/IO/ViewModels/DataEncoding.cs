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
        /// Other names that some devices use: ASCII, Text and UTF8 for Ascii, Binary and Hexadecimal for Hex (binary
        /// data is shown as hex).
        /// </summary>
        ASCII = Ascii,
        Text = Ascii,
        UTF8 = Ascii,
        Binary = Hex,
        Hexadecimal = Hex,
        /// <summary>
        /// Raw bytes (the iXblue INS AUV stream), shown as hexadecimal.
        /// </summary>
        UInt8 = Hex,
        /// <summary>
        /// Line-framed text (the Arado plow's status lines), shown as text.
        /// </summary>
        Line = Ascii
    }
}
