/*
 * Declares an internal class made only of private scalar fields: bytes, signed and unsigned 16-bit
 * values and one unsigned 64-bit value, none of them exposed outside the class.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    class T03Type
    {
        private ushort ID; 

        private ushort RSSIBinLen; 
        private ushort RSSIBins;

         private Byte RSSI;
         private ushort AutoCor;
         private short Est;
         private ushort Amb;
         private Byte SysFreq;
         private Byte SampRate;
         private Byte MLen;
         private ushort XmtSamples;
         private ushort FirstBin;
         private ushort LastBin;
         private ulong BM6Depth;
         private ushort BM6Ta;
    }
}
