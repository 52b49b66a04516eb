/*
 * Gives read-write access to a sigma heading held as an Angle.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public interface IHaveSigmaHeading
    {
        Angle SigmaHeading { get; set; }
    }
}
