using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Observations {
    public interface ILeverArm : IUniqueName {
        /// <summary>
        /// Distance to sensor from DCCS. FRD (opposite of ROV Coordinate System). 
        /// </summary>
        Engineering3D Offset {get;}
        /// <summary>
        /// Sigma gives the uncertainty of Offset on each axis.
        /// </summary>
        Engineering3D SigmaOffset { get; }
    }
}
