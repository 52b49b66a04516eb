/*
 * Settable 3D offset correction together with its offset sigmas.
 */
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Observations
{
    public interface IPosition3DCorrection
    {
        Engineering3D Offset { get; set;  }
        Engineering3D SigmaOffsets { get; set; }
    }
}
