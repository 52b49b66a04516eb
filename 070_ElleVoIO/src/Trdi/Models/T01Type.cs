/*
 * Declares an internal class holding only private fields: 16-bit identifiers and counts, signed
 * arrays, a jagged unsigned array and two bytes.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    class T01Type
    {
        private ushort ID;
        private ushort UaH; 
        private ushort UaL;
        private ushort AmbBitsPerBin; 
        private ushort AmbTrys;
        private ushort AmbNBins;
        private short[] AmbBinNum;
        private short[] Est;
        private ushort[][] WAutoCor;
        private Byte SysFreq;
        private Byte SampRate;
    }
}
