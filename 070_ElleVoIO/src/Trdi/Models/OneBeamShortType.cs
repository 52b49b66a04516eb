/*
 * Holds an identifier field and a signed 16-bit data array, both public.
 */
namespace ElleVo.IO.Trdi.Models
{
    public class OneBeamShortType
    {
        public ushort ID;
        public short[] Data;
    }
}
