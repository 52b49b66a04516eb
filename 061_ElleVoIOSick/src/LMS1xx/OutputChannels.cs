/*
 * Flag set of two output channels; Channel1 | Channel2 is 3.
 */
using System;

namespace ElleVo.IO.Sick.LMS1xx
{
    [Flags]
    enum OutputChannels : byte
    {
        None = 0,
        Channel1 = 1,
        Channel2 = 2
    }
}
