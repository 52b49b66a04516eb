/*
 * Gives read-write access to sigma pitch and sigma roll as Angles.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public interface IHaveSigmaPitchRoll
    {
        Angle SigmaPitch { get; set; }
        Angle SigmaRoll { get; set; }
    }
}
