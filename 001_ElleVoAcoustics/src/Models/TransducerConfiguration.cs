/*
 * Defines flag enums for transducer bands and transducer types, with one bit per member and None
 * as zero so members can be combined.
 */
using System;
using System.Reflection.Emit;

namespace ElleVo.Acoustics.Models
{
    [Flags]
    public enum TransducerBand
    {
        None     = 0x00000000,

        LF       = 0x00000001,

        LMF      = 0x00000002,

        MF       = 0x00000004,

        HMF      = 0x00000008,

        HF       = 0x00000010,

        /// <summary>
        /// All six bands combined give 0x3F.
        /// </summary>
        EHF      = 0x00000020,

    }

    [Flags]
    public enum TransducerType
    {
        None = 0x00000000,

        OMNI = 0x00000001,

        DIR  = 0x00000002,

        DIR_TI  = 0x00000004,

        DIR_H  = 0x00000008,

        PA5  = 0x00000010,

        PA7  = 0x00000020,

        PA10 = 0x00000040,

        /// <summary>
        /// VLA5 is the highest type bit, 0x80.
        /// </summary>
        VLA5 = 0x00000080
    }
}
