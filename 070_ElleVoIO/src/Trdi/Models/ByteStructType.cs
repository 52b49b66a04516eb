/*
 * Pairs a numeric identifier with a raw byte array in public fields.
 */
namespace ElleVo.IO.Trdi.Models
{
    public class ByteStructType
    {
        public ushort ID;
        public byte[] Data;
    }
}
