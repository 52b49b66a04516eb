using System;

namespace ElleVo.NavViewCore.Observations {
    /// <summary>
    /// Body state provider will be provided with observations.
    /// It should have the abstract minimum interface to interface with the observations.
    /// It shouldn't have to interface with  a message, or strategy because it can be
    /// withdrawn from the generic Observation objects contained within.
    /// It will publish the following intertypes: RigidBodyState (all of this goes into BodyState),
    /// Heading, Position2D, Position3D, (maybe RollPitch). This is wrapped & encoded/decoded within 
    /// Observations of type: BodyState, ElevationObservation, GyroObservation, GaussianJoinData(2D,3D), PitchRollObservation
    /// </summary>
    public interface IBodyStateProvider {
        /// <summary>
        /// This is null until data has arrived.
        /// </summary>
        TimeSpan? CurrentSystemTime { get; }
        /// <summary>
        /// Each Interpolate call returns the named quantity estimated at queryTime from the
        /// buffered observations.
        /// </summary>
        Geographic2DObservation InterpolateGeographic2DObservation(TimeSpan queryTime);
        ElevationObservation InterpolateElevationObservation(TimeSpan queryTime);
        HeadingObservation InterpolateHeadingObservation(TimeSpan queryTime);
        PitchRollObservation InterpolatePitchRollObservation(TimeSpan queryTime);

        /// <summary>
        /// Frees the buffered observations.
        /// </summary>
        void Cleanup();
    }
}
