/*
 * Names beam-angle and beam-count bit patterns; Angle15E is zero, and both 5-beam values also
 * contain the Config4Beam bit.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    [Flags]
    public enum BeamConfig
    {
        Angle15E = 0b000000000000000000000000,
        Angle20E = 0b000000000000000000000001,
        Angle30E = 0b000000000000000000010000,
        Config4Beam = 0b1000000000000000000000000,
        Config5BeamJanusDemod = 0b1000000010000000000000000,
        Config5BeamJanus2Demod = 0b10001000100010000000000000000,
    }
}
