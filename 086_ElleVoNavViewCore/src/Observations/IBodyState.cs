using System;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations {

    /// <summary>
    /// Interface to a body's state (i.e. Vessel,  which has a position, heading, 
    /// roll, pitch that is constantly changing. This is from SonarConductor. 
    /// BodyState contains all the
    /// fields from the INS (PosF PosD HehadingF, RollF, PitchF).
    /// All the information that can come from any INS that is being used.
    /// </summary>
    public interface IBodyState {
        /// <summary>
        /// Age gives how old the state is; check IsSystemTimeValid before using SystemTime.
        /// </summary>
        TimeSpan Age { get; }
        TimeSpan SystemTime { get; }
        bool IsSystemTimeValid { get; }
        DateTime UTC { get; }

        Geographic2D Geographic2D { get; }
        Projected2D Projected2D { get; }

        Length SigmaLatitude { get; }

        Length SigmaLongitude { get; }

        Length Elevation { get; }

        Length SigmaElevation { get; }
        Angle Heading { get; }
        /// <summary>
        /// GridHeading is taken relative to grid north in the projection, whereas Heading is the
        /// true heading.
        /// </summary>
        Angle GridHeading { get; }
        Angle SigmaHeading { get; }

        Angle Roll { get; }

        Angle SigmaRoll { get; }

        Angle Pitch { get; }

        Angle SigmaPitch { get; }

        Speed SOG { get; }

        Angle COG { get; }

        Engineering3D Position3DSigma { get; }

        /// <summary>
        /// The covariances are in area units, giving the off-diagonal terms of the position
        /// uncertainty.
        /// </summary>
        Area CovarianceXY { get; }

        Area CovarianceXZ { get; }

        Area CovarianceYZ { get; }

        Speed VelocityEast { get; }

        Speed VelocityNorth { get; }

        Speed VelocityUp { get; }

        Speed SigmaVelocityEast { get; }

        Speed SigmaVelocityNorth { get; }

        Speed SigmaVelocityUp { get; }

        ErrorEllipse ErrorEllipse { get; }
    }
}
