/*
 * Bit flags for payload instruments, combined with bitwise OR; None is 0 and each other member
 * holds one bit.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [Flags]
    public enum Payload
    {
        None = 0,
        /// <summary>
        /// Bits start at 1 &lt;&lt; 1, so bit 0 is unused; HISAS | EM2040 is 2 + 4 = 6.
        /// </summary>
        HISAS = 1 << 1,
        EM2040 = 1 << 2,
        ETPro = 1 << 3,
        TileCam = 1 << 4,
        FLS = 1 << 5,
        FLNTU = 1 << 6,
        SBE63 = 1 << 7,
        METS = 1 << 8,
        HydroC_PAH = 1 << 9,
        CathxC = 1 << 10,
        PTracker = 1 << 11,
        TerrP = 1 << 12,
        CathxL = 1 << 13,
        TELVALOR = 1 << 14,
        HydroFlash_O2 = 1 << 15
    }
}
