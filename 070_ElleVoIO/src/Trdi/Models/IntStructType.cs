/*
 * Pairs a numeric identifier with an array of signed 16-bit values.
 */
namespace ElleVo.IO.Trdi.Models
{
    public class IntStructType
    {
        public ushort ID;
        public short[] Data;
    }
}
