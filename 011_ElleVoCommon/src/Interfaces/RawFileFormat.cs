using System;

namespace ElleVo.Common.Interfaces
{
    [Flags]
    public enum RawFileFormat
    {
        /// <summary>
        /// Bits start at 1 &lt;&lt; 1, so value 1 is unused; All is 2+4+8+16 = 30.
        /// </summary>
        ElleVo = 1 << 1,
        Raw = 1 << 2,

        TimeStampAscii = 1 << 3,
        RawAscii = 1 << 4,

        AllAscii = TimeStampAscii | RawAscii,
        Binary = ElleVo | Raw,
        All = ElleVo | Raw | TimeStampAscii | RawAscii
    }
}
