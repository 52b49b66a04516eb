namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Zigzag encoding maps signed integers to unsigned ones so that small magnitudes stay small
    /// varints: 0, -1, 1, -2, 2 ... become 0, 1, 2, 3, 4 ...
    /// </summary>
    public static class ZigZag
    {
        /// <summary>
        /// The signed value of a zigzag-encoded 32 bit value, e.g. 3 gives -2 and 4 gives 2.
        /// </summary>
        public static int Decode(uint value)
        {
            return (int)(value >> 1) ^ -(int)(value & 1);
        }

        /// <summary>
        /// The signed value of a zigzag-encoded 64 bit value, e.g. 3 gives -2 and 4 gives 2.
        /// </summary>
        public static long Decode(ulong value)
        {
            return (long)(value >> 1) ^ -(long)(value & 1);
        }
    }
}
