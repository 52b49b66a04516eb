using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Pose of a camera-based positioning system relative to the visual markers it sees: position
    /// (X, Y, Z) and orientation (roll, pitch, yaw) with their standard deviations, plus the
    /// marker's own attitude and the inertial sensor's roll and pitch. Values not given stay Invalid.
    /// </summary>
    [DisplayName("Visual Position")]
    public class VisualPositionObservation : Observation
    {
        public VisualPositionObservation(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public override string DisplayName => "Visual Position";

        /// <summary>
        /// Number of markers in view.
        /// </summary>
        public int MarkerCount { get; set; }

        /// <summary>
        /// Identifier of the marker that the pose refers to.
        /// </summary>
        public string MarkerId { get; set; }

        /// <summary>
        /// Confidence in the pose, as given by the sensor.
        /// </summary>
        public int Trust { get; set; }

        public Length X { get; set; } = Length.Invalid;
        public Length Y { get; set; } = Length.Invalid;
        public Length Z { get; set; } = Length.Invalid;

        public Angle Roll { get; set; } = Angle.Invalid;
        public Angle Pitch { get; set; } = Angle.Invalid;
        public Angle Yaw { get; set; } = Angle.Invalid;

        public Length XStdDev { get; set; } = Length.Invalid;
        public Length YStdDev { get; set; } = Length.Invalid;
        public Length ZStdDev { get; set; } = Length.Invalid;

        public Angle RollStdDev { get; set; } = Angle.Invalid;
        public Angle PitchStdDev { get; set; } = Angle.Invalid;
        public Angle YawStdDev { get; set; } = Angle.Invalid;

        /// <summary>
        /// Absolute attitude of the marker.
        /// </summary>
        public Angle MarkerRoll { get; set; } = Angle.Invalid;
        public Angle MarkerPitch { get; set; } = Angle.Invalid;
        public Angle MarkerHeading { get; set; } = Angle.Invalid;

        /// <summary>
        /// Roll and pitch of the sensor's own inertial (MEMS) unit.
        /// </summary>
        public Angle MemsRoll { get; set; } = Angle.Invalid;
        public Angle MemsPitch { get; set; } = Angle.Invalid;

        public override ObservationViewModel GetViewModel()
        {
            return new VisualPositionObservationViewModel(this);
        }
    }
}
