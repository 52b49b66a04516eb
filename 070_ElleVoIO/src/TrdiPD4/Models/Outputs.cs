/*
 * Names nine output bits, from Velocity at 256 down to Reserved4 at 1, each a single bit so they
 * combine through [Flags].
 */
using System;

namespace ElleVo.IO.TrdiPD4.Models
{
    [Flags]
    internal enum Outputs
    {
        Velocity =     0b100000000,
        Power =        0b010000000,
        EchoIntensity= 0b001000000,
        PercentGood =  0b000100000,
        Status =       0b000010000,
        Reserved1 =    0b000001000,
        Reserved2 =    0b000000100,
        Reserved3 =    0b000000010,
        Reserved4 =    0b000000001,
    }


}
