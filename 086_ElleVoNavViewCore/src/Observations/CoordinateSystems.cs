using ElleVo.Common;
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Observations {
    public enum CoordinateSystem {
        Cartesian,
        Spherical,
    }

    public enum HeaveCoordinateSystem {
        Up,
        Down
    }

    public enum CoordinateSystemType {
        Beam,
        Instrument,
        Ship,
        Earth,
    }

    public enum BodyCoordinateSystem {
        /// <summary>
        /// Each name gives the axis directions in X, Y, Z order; for example, FRD means forward,
        /// right, down.
        /// </summary>
        RFU,
        FLU,
        FRD,
        LFD,
        // A sonar head's own frame: x forward along the head's axis, y to starboard, z down.
        Sonar
    }
}
