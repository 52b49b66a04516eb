namespace ElleVo.Backgrounds.Readers
{
    /// <summary>
    /// Byte order helpers for the big-endian fields of a shape file.
    /// </summary>
    public static class BinaryUtilities
    {
        /// <summary>
        /// Reverses the byte order of the value, e.g. 0x0000270A read little-endian as 0x0A270000.
        /// </summary>
        public static int Swap(int value)
        {
            uint v = unchecked((uint)value);
            return unchecked((int)((v >> 24) | ((v >> 8) & 0xFF00) | ((v << 8) & 0xFF0000) | (v << 24)));
        }
    }
}
