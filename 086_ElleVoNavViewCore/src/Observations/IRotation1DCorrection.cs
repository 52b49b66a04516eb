using System.Numerics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {
    public interface IRotation1DCorrection {
        /// <summary>
        /// This value needs to be added to the reported heading to get the correct one.
        /// </summary>
        Angle HeadingCorrection { get; }
        /// <summary>
        /// Sigma gives the uncertainty of HeadingCorrection.
        /// </summary>
        Angle SigmaHeadingCorrection { get; }
    }
}
