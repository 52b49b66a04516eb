using ElleVo.Common.Interfaces;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.IO.Usbl
{
    /// <summary>
    /// Provides usbl connectivity for a Vessel.
    /// </summary>
    public interface IUsbl
    {
        IUsblDeviceOffsets UsblOffsets { get; }
    }

    public interface IUsblDeviceOffsets : IUniqueName
    {
        /// <summary>
        /// Offset of this device relative to the USBL head.
        /// </summary>
        Engineering3D UsblHeadSystemOffset { get; }

        Angle UsblCalPitchCorrection { get; }
        Angle UsblCalRollCorrection { get; }
        Angle UsblCalHeadingCorrection { get; }
        /// <summary>
        /// The calibration correction angles, together with a scalar factor.
        /// </summary>
        double UsblCalScalarCorrection { get; }
    }
}
