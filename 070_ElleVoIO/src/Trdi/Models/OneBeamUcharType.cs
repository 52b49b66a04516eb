/*
 * Holds a public identifier field and a public byte data array.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    public class OneBeamUcharType
    {
        public ushort ID;
        public Byte[] Data;
    }
}
