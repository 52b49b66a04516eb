/*
 * Holds a numeric identifier and a raw byte payload as public fields.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    public class AmbientType
    {
        public ushort ID;
        public Byte[] Data;
    }
}
